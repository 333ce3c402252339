/*
 * Counting a log bucket must honour a start time read back from the QuickStatus store, and must
 * count the whole log when no start time is passed.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace WPFData.Tests
{
    public class LoggerTests : InFreshDirectory
    {
        [Fact]
        public void BucketCountsTheEventsFromTheStoredStartTime()
        {
            // Of the five lines, the first is one second before the start time, the fourth differs
            // in the third field, and the fifth differs in the last field. That leaves only the
            // second and third to match the bucket from the start time, and shows that a line
            // exactly at the start counts.
            File.WriteAllLines("MXLogger.log", new[]
            {
                "2026-12-13 09:59:59 184877056 5",
                "2026-12-13 10:00:00 184877056 5",
                "2026-12-13 11:30:00 184877056 5",
                "2026-12-13 11:30:00 184680448 5",
                "2026-12-13 11:30:00 184877056 2",
            });

            using (CPropMgrProxy prxVarStore = new CPropMgrProxy())
            {
                // As ResetDataCounters stores it.
                prxVarStore.Open("QuickStatus", 1u);
                SYSTEMTIME st = new SYSTEMTIME();
                st.FromDateTime(new DateTime(2026, 12, 13, 10, 0, 0));
                // Pinned because SetStruct takes a raw pointer; the size passed, 16 bytes, is the
                // same size GetStruct asks for below.
                GCHandle gch = GCHandle.Alloc(st, GCHandleType.Pinned);
                prxVarStore.SetStruct("StatusStartTime", gch.AddrOfPinnedObject(), (UInt32)Marshal.SizeOf(st));
                gch.Free();
            }

            // As GetStatusValueFromLog reads it.
            IntPtr value;
            using (CPropMgrProxy propval = new CPropMgrProxy())
            {
                propval.Open("QuickStatus", 1u);
                SYSTEMTIME sTime = new SYSTEMTIME();
                Assert.True(HRESULT.SUCCEEDED(propval.GetStruct("StatusStartTime", ref sTime, (UInt32)Marshal.SizeOf(sTime))));
                GCHandle ptrManagedData = GCHandle.Alloc(sTime, GCHandleType.Pinned);
                Logger.LogHelper_GetBucketValue(ptrManagedData.AddrOfPinnedObject(), IntPtr.Zero,
                    EVENT_ID_BUCKET.REGISTRY_REPAIRS, REPORT_CATEGORY.BUCKET_MAINTENANCE, out value);
                ptrManagedData.Free();
            }
            Assert.Equal(2, value.ToInt32());

            // With no start time, the line before the start also matches, giving 3 instead of 2.
            Assert.Equal(HRESULT.S_OK, Logger.LogHelper_GetBucketValue(IntPtr.Zero, IntPtr.Zero,
                EVENT_ID_BUCKET.REGISTRY_REPAIRS, REPORT_CATEGORY.BUCKET_MAINTENANCE, out value));
            Assert.Equal(3, value.ToInt32());
        }
    }
}
