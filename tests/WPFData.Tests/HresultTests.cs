/*
 * Pins down the HRESULT helpers: success depends only on the severity bit, and E_ACCESSDENIED
 * splits into code 5, facility 7 and severity 1.
 */
using Xunit;

namespace WPFData.Tests
{
    public class HresultTests
    {
        [Fact]
        public void SucceededCountsSFalseAsSuccess()
        {
            Assert.True(HRESULT.SUCCEEDED(HRESULT.S_OK));
            // S_FALSE is a success even though it is not S_OK, so callers must test SUCCEEDED
            // rather than compare with S_OK.
            Assert.True(HRESULT.SUCCEEDED(HRESULT.S_FALSE));
            Assert.False(HRESULT.SUCCEEDED(HRESULT.E_FAIL));
            Assert.True(HRESULT.FAILED(HRESULT.E_FAIL));
            Assert.False(HRESULT.FAILED(HRESULT.S_FALSE));
        }

        [Fact]
        public void PartsOfAccessDenied()
        {
            Assert.Equal(5, HRESULT.HRESULT_CODE(HRESULT.E_ACCESSDENIED));
            Assert.Equal(7, HRESULT.HRESULT_FACILITY(HRESULT.E_ACCESSDENIED));
            Assert.Equal(1, HRESULT.HRESULT_SEVERITY(HRESULT.E_ACCESSDENIED));
            Assert.Equal(0, HRESULT.HRESULT_SEVERITY(HRESULT.S_FALSE));
        }

        [Fact]
        public void MakeHresultAndFromWin32()
        {
            Assert.Equal(HRESULT.E_ACCESSDENIED, HRESULT.MAKE_HRESULT(true, 7, 5));
            Assert.Equal(HRESULT.E_ACCESSDENIED, HRESULT.HRESULT_FROM_WIN32(5));
            Assert.Equal(HRESULT.S_OK, HRESULT.HRESULT_FROM_WIN32(0));
            // Zero maps to S_OK, and a value that is already a failing HRESULT such as E_FAIL
            // comes back unchanged instead of being wrapped again.
            Assert.Equal(HRESULT.E_FAIL, HRESULT.HRESULT_FROM_WIN32(HRESULT.E_FAIL));
        }
    }
}
