/*
 * Mirrors the Win32 SYSTEMTIME field order with eight unsigned 16-bit fields and fills them from a
 * DateTime.
 */
using System;

namespace WPFData
{
    public struct SYSTEMTIME
    {
        public ushort year;
        public ushort month;
        public ushort dayOfWeek;
        public ushort day;
        public ushort hour;
        public ushort minute;
        public ushort second;
        public ushort milliseconds;

        public void FromDateTime(DateTime time)
        {
            year = (ushort)time.Year;
            month = (ushort)time.Month;
            // DayOfWeek numbers Sunday as 0, so a Wednesday is stored as 3.
            dayOfWeek = (ushort)time.DayOfWeek;
            day = (ushort)time.Day;
            hour = (ushort)time.Hour;
            minute = (ushort)time.Minute;
            second = (ushort)time.Second;
            milliseconds = (ushort)time.Millisecond;
        }
    }
}
