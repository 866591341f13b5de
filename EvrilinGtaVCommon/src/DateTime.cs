/*
 * Reads the in-game clock rather than the system clock. Each property queries the game when read,
 * so a DateTime value holds no data and Now just returns an empty one.
 */
using GTA;
using GTA.Native;
using System;

namespace Evrilin.GtaV.Common
{
    public struct DateTime
    {
        public static TimeSpan CurrentDayTime
        {
            get
            {
                // Inside this struct, DateTime.Now names its own Now, so the TimeSpan is built
                // from the game's clock.
                var time = DateTime.Now;

                return new TimeSpan(time.Hour, time.Minute, time.Second);
            }
        }

        public int Hour
        {
            get { return Function.Call<int>(Hash.GET_CLOCK_HOURS); }
        }

        public int Minute
        {
            get { return Function.Call<int>(Hash.GET_CLOCK_MINUTES); }
        }

        public static DateTime Now
        {
            get
            {
                return new DateTime();
            }
        }

        public int Second
        {
            get { return Function.Call<int>(Hash.GET_CLOCK_SECONDS); }
        }

        public DayOfWeek Weekday
        {
            get { return (DayOfWeek)Function.Call<int>(Hash.GET_CLOCK_DAY_OF_WEEK); }
        }
    }
}
