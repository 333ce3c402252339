/*
 * SYSTEMTIME must keep the Win32 field order, with dayOfWeek third, and marshal to 16 bytes, eight
 * ushorts, the size the store calls pass.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace WPFData.Tests
{
    public class SystemTimeTests
    {
        [Fact]
        public void FromDateTimeFillsEachFieldInTheWin32Layout()
        {
            SYSTEMTIME st = new SYSTEMTIME();
            st.FromDateTime(new DateTime(2026, 12, 14, 9, 30, 15, 250));

            Assert.Equal(new ushort[] { 2026, 12, 1, 14, 9, 30, 15, 250 },
                new[] { st.year, st.month, st.dayOfWeek, st.day, st.hour, st.minute, st.second, st.milliseconds });
            Assert.Equal(16, Marshal.SizeOf(st));
        }
    }
}
