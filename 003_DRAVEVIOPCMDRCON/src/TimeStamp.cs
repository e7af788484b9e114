/*
 * Holds a calendar date and a time of day with decimal seconds, starting at 1 January 1900
 * 00:00:00. Each setter quietly ignores a value outside its range, and subtract moves the stamp
 * back by a number of seconds through DateTime ticks, writing the fields directly.
 */
using System;

namespace DRAVEVIO.PCM.DRCON
{
    /// <summary>
    /// Summary description for TimeStamp.
    /// </summary>
    public class TimeStamp 
    {
	    protected int day;
        protected int month;
        protected int year;
        protected int hour;
        protected int minutes;
        protected decimal seconds;

        public TimeStamp()
        {
	        day = 1;
            month = 1;
            year = 1900;
            hour = 0;
            minutes = 0;
            seconds = 0.0M;
        }

        public int Day 
        {
            get
            {
                return day;
            }
            set
            {
                // Only 1 to 31 is accepted, and it is not checked against the month, so Day 31
                // with Month 2 is stored; a rejected value keeps the old day without an error.
                if (!(value <= 0 || value > 31))
                    day = value; 
            }
        }

        public int Month
        {
            get
            {
                return month;
            }
            set
            {
                if (!(value <= 0 || value > 12))
                    month = value;
            }
        }

        public int Year 
        {
            get
            {
                return year;
            }
            set
            {
                // A year outside 1900 to 9999 is dropped and the previous year stays.
                if (!(value < 1900 || value > 9999))
                    year = value;
            }
        }
		
        public int Hour
        {
            get
            {
                return hour;
            }
            set
            {
                if (!(value < 0 || value > 23))
                    hour = value;
            }
        }

        public int Minutes
        {
            get
            {
                return minutes;
            }
            set
            {
                if (!(value < 0 || value > 59))
                    minutes = value;
            }
        }
		
        public decimal Seconds 
        {
            get
            {
                return seconds;
            }
            set
            {
                // Seconds run from 0 up to 59.999999, so 60 or more is ignored.
                if (!(value < 0 || value > 59.999999M ))
                    seconds = value;
            }
        }

		/// <summary>
		/// Builds the whole minute as a DateTime, adds the seconds as ticks at 10,000,000 per
		/// second, takes s away, then splits the result back into fields. Example: 10:00:05.5 minus
		/// 2.25 adds 55,000,000 and removes 22,500,000 ticks, giving 10:00:03.25; a negative s
		/// moves the stamp forward.
		/// </summary>
		public void subtract(decimal s) 
		{
			// new DateTime throws ArgumentOutOfRangeException when the day does not exist in the
			// month, such as 31 with Month 2.
			DateTime timeStamp = new DateTime(Year, Month, Day, Hour, Minutes, 0);
			
			long NumOfTixs = timeStamp.Ticks;

			NumOfTixs += (long)(seconds * 10000000M);

			NumOfTixs -= (long)(s  * 10000000M);

			// The tick remainder keeps the sub-second part, since DateTime.Second returns only
			// whole seconds.
			long remainder = NumOfTixs % 10000000;

			timeStamp = new DateTime(NumOfTixs);

			seconds = timeStamp.Second + (decimal)remainder / 10000000M;

            minutes = timeStamp.Minute;

            hour = timeStamp.Hour;

            day = timeStamp.Day;

            month = timeStamp.Month;

            year = timeStamp.Year;
        }

        /// <summary>
        /// Copies through the setters, so each value goes through the same range checks as the
        /// original; the year is copied directly, since subtract can leave one below 1900.
        /// </summary>
        public TimeStamp Clone() 
        {
            TimeStamp timeStamp = new TimeStamp();

            timeStamp.Day = Day;

            timeStamp.Month = Month;

            timeStamp.year = Year;

            timeStamp.Hour = Hour;

            timeStamp.Minutes = Minutes;

            timeStamp.Seconds = Seconds;

            return timeStamp;
        }

	    public override string ToString()
	    {
		    string ret = "";

			// Day, month and the time parts are zero padded (dd/mm/yyyy); the string ends with a
			// CR LF pair.
			ret = day.ToString("00") + "/" + month.ToString("00") + "/" + year + "," + hour.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00.000000") + "\r\n";

			return ret;
	    }
    }
}
