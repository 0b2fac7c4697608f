/*
 * Formats time left as whole days, or else whole hours, or else minutes:seconds, and puts the
 * label before the time when timeStampOrientation is true and after it otherwise.
 */
using System;

namespace DesignPattern
{
    public static class DateTimeTools
    {
        public static string GetSimpleTimeStringFromTimeLeft(string label, TimeSpan timeLeft, string days, string day,
            string hours, string hour, bool timeStampOrientation)
        {
            string time;
            if (timeLeft.TotalDays >= 1)
            {
                // Truncates: 1 day 20 hours gives a TotalDays of 1.83, which becomes 1 with the
                // singular unit.
                time = Amount((int)timeLeft.TotalDays, (int)timeLeft.TotalDays == 1 ? day : days);
            }
            else if (timeLeft.TotalHours >= 1)
            {
                time = Amount((int)timeLeft.TotalHours, (int)timeLeft.TotalHours == 1 ? hour : hours);
            }
            else
            {
                // Minutes and Seconds are components clamped at 0, so a negative span shows 00:00.
                time = string.Format("{0:00}:{1:00}", Math.Max(0, timeLeft.Minutes), Math.Max(0, timeLeft.Seconds));
            }
            return timeStampOrientation ? label + " " + time : time + " " + label;
        }

        private static string Amount(int amount, string unit)
        {
            // A unit containing {0} is used as a format pattern, so {0}d with 3 gives 3d; any
            // other unit gets a space, as in 3 days.
            return unit.Contains("{0}") ? string.Format(unit, amount) : amount + " " + unit;
        }
    }
}
