/*
 * Builds a digits-only key from a date: year 5, month 6 and day 7 give "50607".
 */
namespace SoldaVan.WordOfTheDay.Common
{
    using System;

    public static class Helpers
    {
        public static string GetKeyForDate(DateTime date)
        {
            return((date.Year * 10000) + (date.Month * 100) + date.Day).ToString();
        }
    }
}
