using System;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Xna.Framework;

/* In order to control the XNA framework dispatching messages and events (sounds, eg)
 * that happen outside of the main UI silverlight-time-frame framework, this is implemented.
 * So whenever the app is started, a service is also started to make sure the dispatcher
 * is checked regularly.
 *
 * http://dotnet.dzone.com/articles/silverlight-and-xna-sound
 * 
 */

namespace WordOfTheDay
{
    /// <summary>
    /// Application service that runs FrameworkDispatcher.Update() every 
    /// 33ms so that the SoundEffectInstance.Stop() method returns 
    /// correct data.
    /// </summary>
    public class XnaFrameworkDispatcherService : IApplicationService
    {
        private DispatcherTimer timer;

        /// <summary>
        /// Initializes a new FrameworkDispatcherService instance. Sets up
        /// the timer, and calls FrameworkDispatcher.Update() once to queue
        /// up the initial DrawEvent and TickEvent.
        /// </summary>
        public XnaFrameworkDispatcherService()
        {
            timer = new DispatcherTimer();
            // 333333 ticks of 100 ns is about 33.3 ms, so roughly 30 updates per second.
            timer.Interval = TimeSpan.FromTicks(333333);

            timer.Tick += new EventHandler(this.OnTimerTick);
            FrameworkDispatcher.Update();
        }

        /// <summary>
        /// Updates run only between StartService and StopService; the first one comes from the
        /// constructor.
        /// </summary>
        void IApplicationService.StartService(ApplicationServiceContext context)
        {
            timer.Start();
        }

        void IApplicationService.StopService()
        {
            timer.Stop();
        }

        /// <summary>
        /// Calls FrameworkDispatcher.Update() to fire events to our application.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs args)
        {
            // DispatcherTimer ticks on the UI thread, so the XNA events raised here arrive there.
            FrameworkDispatcher.Update();
        }
    }
}
