// Stands in for the app's word-of-the-day server: caching.php, subscribe.php
// and the audio files, served locally from words.json and the audio folder.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace WordServer
{
    public class WordEntry
    {
        public string Word { get; set; }
        public string PartOfSpeech { get; set; }
        public string Pronunciation { get; set; }
        public List<string> Definitions { get; set; }
        public List<string> Examples { get; set; }
        public string AudioFile { get; set; }
    }

    public static class Server
    {
        private static readonly DateTime FirstDay = new DateTime(1999, 5, 3);

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            Start(port, Console.Out);
            Console.WriteLine("word server listening on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(int port, TextWriter log)
        {
            string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "words.json"));
            List<WordEntry> words = JsonSerializer.Deserialize<List<WordEntry>>(json);

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();

            Thread loop = new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return; // listener stopped or closed
                    }
                    ThreadPool.QueueUserWorkItem(_ => Handle(context, words, log));
                }
            });
            loop.IsBackground = true;
            loop.Start();
            return listener;
        }

        private static void Handle(HttpListenerContext context, List<WordEntry> words, TextWriter log)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            try
            {
                string path = request.Url.AbsolutePath;
                NameValueCollection query = request.QueryString;
                if (request.HttpMethod == "GET" && path == "/caching.php")
                {
                    WordEntry word = WordForDay(query["year"], query["month"], query["day"], words);
                    if (word == null)
                    {
                        Send(response, 200, "text/plain", new byte[0]);
                        return;
                    }
                    var answer = new
                    {
                        word.Word,
                        word.PartOfSpeech,
                        word.Pronunciation,
                        Definitions = word.Definitions ?? new List<string>(),
                        Examples = word.Examples ?? new List<string>(),
                        AudioFileURL = "http://" + request.Url.Authority + "/audio/" + word.AudioFile
                    };
                    Send(response, 200, "application/json", JsonSerializer.SerializeToUtf8Bytes(answer));
                }
                else if (request.HttpMethod == "GET" && path == "/subscribe.php")
                {
                    string[] names = { "DeviceId", "ChannelURI", "Timezone", "AppVersion" };
                    StringBuilder line = new StringBuilder("[subscribe]");
                    foreach (string name in names)
                    {
                        if (string.IsNullOrEmpty(query[name]))
                        {
                            Send(response, 400, "text/plain", Encoding.UTF8.GetBytes("Missing " + name));
                            return;
                        }
                        line.Append(" " + name + "=" + query[name]);
                    }
                    lock (log)
                    {
                        log.WriteLine(line.ToString());
                    }
                    Send(response, 200, "text/plain", Encoding.UTF8.GetBytes("OK"));
                }
                else if (request.HttpMethod == "GET" && AudioPath(path) != null)
                {
                    Send(response, 200, "audio/mpeg", File.ReadAllBytes(AudioPath(path)));
                }
                else
                {
                    Send(response, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
                }
            }
            catch (Exception)
            {
                response.Abort(); // client went away or listener closed
            }
        }

        private static string AudioPath(string path)
        {
            string file = path.StartsWith("/audio/") ? Uri.UnescapeDataString(path.Substring(7)) : "";
            if (file.Length == 0 || file.Contains("/") || file.Contains("\\") || file.Contains(".."))
            {
                return null;
            }
            string full = Path.Combine(AppContext.BaseDirectory, "audio", file);
            return File.Exists(full) ? full : null;
        }

        private static WordEntry WordForDay(string year, string month, string day, List<WordEntry> words)
        {
            int y, m, d;
            if (!int.TryParse(year, out y) || !int.TryParse(month, out m) || !int.TryParse(day, out d))
            {
                return null;
            }
            if (y < 1 || y > 9999 || m < 1 || m > 12 || d < 1 || d > DateTime.DaysInMonth(y, m))
            {
                return null;
            }
            DateTime date = new DateTime(y, m, d);
            if (date < FirstDay || date > DateTime.Today || words.Count == 0)
            {
                return null;
            }
            return words[(date - FirstDay).Days % words.Count];
        }

        private static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
