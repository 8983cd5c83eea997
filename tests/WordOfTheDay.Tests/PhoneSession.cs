using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.Sockets;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using Phone;
using SoldaVan.WordOfTheDay.Common;
using Xunit;

// The app is built on statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WordOfTheDay.Tests
{
    /// <summary>
    /// The app started on the phone stand-in as the host starts it, against the replacement server.
    /// </summary>
    public sealed class PhoneSession : IDisposable
    {
        public static readonly string ServerAddress;
        public static readonly StringWriter ServerLog = new StringWriter();
        public readonly StringWriter Screen = new StringWriter();
        public readonly Device Device;

        static PhoneSession()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            WordServer.Server.Start(port, TextWriter.Synchronized(ServerLog));
            ServerAddress = "http://127.0.0.1:" + port;
        }

        // A new phone each time; the server address saved unless a test passes its own.
        public PhoneSession(string serverAddress = "", bool fresh = true, bool full = false)
        {
            if (fresh)
                Device.Reset();
            if (serverAddress != null)
            {
                IsolatedStorageSettings.ApplicationSettings[Constants.APP_SET_SERVER_ADDRESS] = serverAddress == "" ? ServerAddress : serverAddress;
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
            LicenseInformation.Trial = !full;
            Device = new Device(typeof(App).Assembly, Screen);
            Device.Launch();
        }

        // What the commands printed.
        public string Send(params string[] lines)
        {
            int start = Screen.GetStringBuilder().Length;
            Device.Commands(lines);
            return Screen.ToString().Substring(start);
        }

        // A day picked on the page shown, right after the next command and before its answers.
        public void PickWhileLoading(DateTime day)
        {
            var picker = (DatePicker)((PhoneApplicationPage)Device.Frame.Content).FindName("dpkDisplayDate");
            Device.Post(() => picker.Value = day);
        }

        // The screen printed last.
        public static string Last(string output)
        {
            return output.Substring(output.LastIndexOf("== "));
        }

        // The last screen of what was printed shows the day and its word.
        public static void AssertShows(string output, DateTime day)
        {
            string screen = Last(output);
            Assert.Contains("dpkDisplayDate: " + day.ToString("yyyy-MM-dd"), screen);
            Assert.Contains("txblWord: " + Words.For(day).Word + "\n", screen.Replace("\r", "") + "\n");
        }

        public void Dispose()
        {
            Device.Close();
        }
    }
}
