/*
 * Formats dates as eight-digit year-month-day text through one shared instance, created the first
 * time Instance is read.
 */
using System;
using System.Globalization;

namespace SoldeVex.PriveBex.Core.Util
{
    public class DateConverter
    {
        #region ***** Singleton Pattern *****
        private static DateConverter instance = null;
        /// <summary >instance single</summary>
        public static DateConverter Instance
        {
            get
            {
                if (instance == null) instance = new DateConverter();
                return instance;
            }
        }
        #endregion ***** Singleton Pattern *****

        /// <summary>The date as the database stores dates: yyyyMMdd.</summary>
        public string DatetimeToDateStrDB8(DateTime date)
        {
            // The invariant culture keeps Gregorian years and Western digits whatever the thread's
            // culture, so the text always has exactly eight digits for four-digit years.
            return date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }
    }
}
