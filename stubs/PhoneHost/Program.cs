// Stands in for the phone: starts the app as the phone does and reads one command a line from
// standard input, printing the screen after each; at the end of input the app closes.
using System;
using System.Collections.Generic;

namespace PhoneHost
{
    public static class Program
    {
        public static int Main()
        {
            new Phone.Device(typeof(WordOfTheDay.App).Assembly, Console.Out).Run(Lines());
            return 0;
        }

        private static IEnumerable<string> Lines()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                    yield return line.Trim();
            }
        }
    }
}
