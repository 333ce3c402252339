/*
 * StatusMonitor must read its figures from the StatusMonitor variable store. Each test writes raw
 * values there through CPropMgrProxy and then asserts what the StatusMonitor calls return. Counts
 * and flags are stored as DWORDs. Doubles, longs, text and fragmentation records go in as byte
 * blocks through SetStruct, so their layout here must match what StatusMonitor expects.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace WPFData.Tests
{
    public class StatusMonitorTests : InFreshDirectory
    {
        /// <summary>
        /// Opens and disposes a proxy for each value, so every write is finished and closed before
        /// StatusMonitor reads the store.
        /// </summary>
        static void SetDWORD(string strName, uint nValue)
        {
            using (CPropMgrProxy proxy = new CPropMgrProxy())
            {
                proxy.Open("StatusMonitor", 1u);
                proxy.SetDWORD(strName, nValue);
            }
        }

        /// <summary>
        /// Pins the array so its address stays fixed while the native side copies it. The length
        /// passed is the byte count, which is 8 for a double or a long.
        /// </summary>
        static void SetBytes(string strName, byte[] bytes)
        {
            using (CPropMgrProxy proxy = new CPropMgrProxy())
            {
                proxy.Open("StatusMonitor", 1u);
                GCHandle gch = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                proxy.SetStruct(strName, gch.AddrOfPinnedObject(), (uint)bytes.Length);
                gch.Free();
            }
        }

        [Fact]
        public void HasUserRunScanOrFixReadsWhatSetUserRunScannOrFixStores()
        {
            SetDWORD("UserInitiated", 1);
            Assert.True(StatusMonitor.HasUserRunScanOrFix());

            // Writing 0 afterwards shows the flag is read again on each call rather than kept from
            // the first one.
            SetDWORD("UserInitiated", 0);
            Assert.False(StatusMonitor.HasUserRunScanOrFix());
        }

        [Fact]
        public void HealthFiguresAsUpdateDataReadsThem()
        {
            SetBytes("SECURITY", BitConverter.GetBytes(0.25));
            SetBytes("MAINTENANCE", BitConverter.GetBytes(0.5));
            SetBytes("OPTIMIZATION", BitConverter.GetBytes(0.75));
            SetDWORD("ProblemsCount", 3);
            SetDWORD("SmartProblemsCount", 2);
            // Plain ASCII bytes with no terminating zero, yet the 512-character buffer read back
            // must hold exactly this text.
            SetBytes("SmartProblem", Encoding.ASCII.GetBytes("Disk C: is almost full"));
            SetDWORD("ScanNeeded", 1);
            SetBytes("LastScanRunTime", BitConverter.GetBytes(1765000000L));

            Assert.Equal(0.25, StatusMonitor.GetSystemHealthPercentage(SYSTEM_HEALTH_CATEGORY.SECURITY));
            Assert.Equal(0.5, StatusMonitor.GetSystemHealthPercentage(SYSTEM_HEALTH_CATEGORY.MAINTENANCE));
            Assert.Equal(0.75, StatusMonitor.GetSystemHealthPercentage(SYSTEM_HEALTH_CATEGORY.OPTIMIZATION));
            Assert.Equal(3, StatusMonitor.GetProblemsCount());
            Assert.Equal(2, StatusMonitor.GetSmartProblemsCount());
            StringBuilder sbSmartProblemInfo = new StringBuilder(512);
            StatusMonitor.GetSmartProblem(sbSmartProblemInfo, sbSmartProblemInfo.Capacity);
            Assert.Equal("Disk C: is almost full", sbSmartProblemInfo.ToString());
            Assert.True(StatusMonitor.IsScanNeeded());
            Assert.Equal(1765000000L, StatusMonitor.LastScanRunTime());
        }

        [Fact]
        public void SetCategoryToFixAndFragmentationOfADrive()
        {
            Assert.True(StatusMonitor.SetCategoryToFix(SYSTEM_HEALTH_CATEGORY.MAINTENANCE));
            using (CPropMgrProxy proxy = new CPropMgrProxy())
            {
                proxy.Open("StatusMonitor", 1u);
                // Seeded with 9 so the assert proves the read replaced it with the stored
                // category.
                uint nCategory = 9;
                proxy.GetDWORD("CategoryToFix", ref nCategory);
                Assert.Equal((uint)SYSTEM_HEALTH_CATEGORY.MAINTENANCE, nCategory);
            }

            // The record is three uints, 12 bytes in all: the percentage, a rating value that the
            // assert expects back as Medium, and a time. It is stored under "Fragmentation", a
            // space and the drive letter.
            SetBytes("Fragmentation C", new uint[] { 37, 2, 1765000000 }.SelectMany(BitConverter.GetBytes).ToArray());
            uint nPercentage, nAsOf;
            FRAGMENTATION_RATING_ENUM rating;
            Assert.True(StatusMonitor.GetFragmentationPercentageFromTask('C', out nPercentage, out rating, out nAsOf));
            Assert.Equal(37u, nPercentage);
            Assert.Equal(FRAGMENTATION_RATING_ENUM.Medium_FRAGMENTATION_RATING_ENUM, rating);
            Assert.Equal(1765000000u, nAsOf);

            // A drive with no record returns false and puts zero in the percentage.
            Assert.False(StatusMonitor.GetFragmentationPercentageFromTask('D', out nPercentage, out rating, out nAsOf));
            Assert.Equal(0u, nPercentage);
        }
    }
}
