using System;
using Microsoft.Devices.Sensors;

using SoldaVan.WordOfTheDay.Common;

namespace WordOfTheDay
{
    /// <summary>
    /// Raises ShakeEvent once for a shake: several accelerometer readings in quick succession whose
    /// change passes a threshold. A tilt changes too slowly and a single jolt is too short.
    /// </summary>
    public class ShakeDetector
    {
        private Accelerometer _accelerometer = new Accelerometer();
        private AccelerometerReadingEventArgs _lastReading;
        private DateTimeOffset _lastJolt;
        private int _jolts;

        public event EventHandler<EventArgs> ShakeEvent;

        public ShakeDetector()
        {
            _accelerometer.ReadingChanged += new EventHandler<AccelerometerReadingEventArgs>(Accelerometer_ReadingChanged);
        }

        public void Start()
        {
            _accelerometer.Start();
        }

        public void Stop()
        {
            _accelerometer.Stop();
        }

        private void Accelerometer_ReadingChanged(object sender, AccelerometerReadingEventArgs e)
        {
            if (_lastReading != null)
            {
                double change = Math.Abs(e.X - _lastReading.X) + Math.Abs(e.Y - _lastReading.Y) + Math.Abs(e.Z - _lastReading.Z);
                if (change > Constants.SHAKE_THRESHOLD)
                {
                    // A jolt long after the one before starts a new shake.
                    if (e.Timestamp - _lastJolt > TimeSpan.FromMilliseconds(Constants.SHAKE_GAP_MILLISECONDS))
                        _jolts = 0;
                    _jolts++;
                    _lastJolt = e.Timestamp;

                    // Raised when the count is reached, not for each jolt after it.
                    if (_jolts == Constants.SHAKE_JOLTS && ShakeEvent != null)
                        ShakeEvent(this, EventArgs.Empty);
                }
            }
            _lastReading = e;
        }
    }
}
