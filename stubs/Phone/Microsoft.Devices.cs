// Stands in for the phone's Microsoft.Devices: the vibration motor and the accelerometer, whose
// readings come from the host's shake.
using System;
using System.Collections.Generic;

namespace Microsoft.Devices
{
    public class VibrateController
    {
        public static VibrateController Default { get; } = new VibrateController();

        public void Start(TimeSpan duration)
        {
            global::Phone.Device.Print("[vibrate] " + duration.TotalMilliseconds + " ms");
        }
    }
}

namespace Microsoft.Devices.Sensors
{
    public class AccelerometerReadingEventArgs : EventArgs
    {
        public AccelerometerReadingEventArgs(double x, double y, double z, DateTimeOffset timestamp)
        {
            X = x;
            Y = y;
            Z = z;
            Timestamp = timestamp;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }
        public DateTimeOffset Timestamp { get; private set; }
    }

    public class Accelerometer
    {
        private static readonly List<Accelerometer> mStarted = new List<Accelerometer>();

        public event EventHandler<AccelerometerReadingEventArgs> ReadingChanged;

        public void Start()
        {
            if (!mStarted.Contains(this))
                mStarted.Add(this);
        }

        public void Stop()
        {
            mStarted.Remove(this);
        }

        // The phone shaken hard from side to side: a reading every 20 ms, lying flat (Z = -1 g).
        internal static void Shake()
        {
            DateTimeOffset time = DateTimeOffset.Now;
            for (int i = 0; i < 10; i++)
                Read(i % 2 == 0 ? 1.2 : -1.2, 0.1, -1, time.AddMilliseconds(20 * i));
        }

        // One reading, to every accelerometer the app has started.
        internal static void Read(double x, double y, double z, DateTimeOffset timestamp)
        {
            var reading = new AccelerometerReadingEventArgs(x, y, z, timestamp);
            foreach (Accelerometer accelerometer in mStarted.ToArray())
                accelerometer.ReadingChanged?.Invoke(accelerometer, reading);
        }
    }
}
