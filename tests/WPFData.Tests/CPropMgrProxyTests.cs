/*
 * Values written to the QuickStatus store must outlast the proxy that wrote them, and reading a
 * name never written must fail without touching the caller's variable.
 */
using Xunit;

namespace WPFData.Tests
{
    public class CPropMgrProxyTests : InFreshDirectory
    {
        [Fact]
        public void DwordWrittenInOneProxyIsReadByANewOne()
        {
            using (CPropMgrProxy proxy = new CPropMgrProxy())
            {
                Assert.True(HRESULT.SUCCEEDED(proxy.Open("QuickStatus", 1u)));
                Assert.True(HRESULT.SUCCEEDED(proxy.SetDWORD("Malware Treated", 42)));
            }

            // A second proxy, opened after the first is disposed, proves the value lives in the
            // store and not in the proxy object.
            using (CPropMgrProxy proxy = new CPropMgrProxy())
            {
                proxy.Open("QuickStatus", 1u);
                uint nValue = 0;
                Assert.True(HRESULT.SUCCEEDED(proxy.GetDWORD("Malware Treated", ref nValue)));
                Assert.Equal(42u, nValue);
            }
        }

        [Fact]
        public void ValueNeverWrittenFailsAndLeavesTheValue()
        {
            using (CPropMgrProxy proxy = new CPropMgrProxy())
            {
                proxy.Open("QuickStatus", 1u);
                // Seeded with 7, and the year with 1999, so the asserts can tell a failed read
                // from one that wrote zeros.
                uint nValue = 7;
                Assert.True(HRESULT.FAILED(proxy.GetDWORD("Traffic Blocked", ref nValue)));
                Assert.Equal(7u, nValue);

                SYSTEMTIME st = new SYSTEMTIME();
                st.year = 1999;
                Assert.True(HRESULT.FAILED(proxy.GetStruct("StatusStartTime", ref st, 16)));
                Assert.Equal(1999, st.year);
            }
        }
    }
}
