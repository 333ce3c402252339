/*
 * Holds standard COM HRESULT constants and helpers that test, split and build 32-bit HRESULT
 * values. In these values the sign bit marks failure, bits 16 to 28 hold the facility and the low
 * 16 bits hold the code.
 */
using System;

namespace WPFData
{
    static class HRESULT
    {
        public const int S_OK = 0;
        public const int S_FALSE = 1;
        public const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
        public const int E_NOTIMPL = unchecked((int)0x80004001);
        public const int E_OUTOFMEMORY = unchecked((int)0x8007000E);
        public const int E_INVALIDARG = unchecked((int)0x80070057);
        public const int E_NOINTERFACE = unchecked((int)0x80004002);
        public const int E_POINTER = unchecked((int)0x80004003);
        public const int E_HANDLE = unchecked((int)0x80070006);
        public const int E_ABORT = unchecked((int)0x80004004);
        public const int E_FAIL = unchecked((int)0x80004005);
        public const int E_ACCESSDENIED = unchecked((int)0x80070005);
        public const int E_ACTIVATION = unchecked((int)0x80071B93);
        public const int E_DELAY_LOAD_FAILED = unchecked((int)0x80070505);

        #region Methods for breaking and creating HRESULTS
        public static bool SUCCEEDED(int hr)
        {
            // Any non-negative value counts as success, so S_FALSE (1) succeeds just as S_OK does.
            return (0 <= hr);
        }
        public static bool SUCCEEDED(IntPtr hr)
        {
            return (0 <= hr.ToInt32());
        }
        public static bool FAILED(int hr)
        {
            return (0 > hr);
        }
        public static bool FAILED(IntPtr hr)
        {
            return (0 > hr.ToInt32());
        }

        public static int HRESULT_CODE(int hr)
        {
            return (hr & 0xFFFF);
        }
        public static int HRESULT_FACILITY(int hr)
        {
            // The shift is arithmetic, so E_ACCESSDENIED 0x80070005 becomes 0xFFFF8007, and the
            // 0x1fff mask drops the sign-extended bits to leave facility 7.
            return ((hr >> 16) & 0x1fff);
        }
        public static int HRESULT_SEVERITY(int hr)
        {
            return ((hr >> 31) & 0x1);
        }
        #endregion

        #region Macros for creating HRESULTs
        public static int MAKE_HRESULT(bool severe, int facility, int code)
        {
            return (((severe) ? unchecked((int)0x80000000) : 0) | (facility << 16) | code);
        }

        public static int HRESULT_FROM_WIN32(int x)
        {
            // Positive Win32 codes are wrapped with the severity bit and facility 7, so 5 becomes
            // 0x80000000 | 0x70000 | 5 = 0x80070005, which equals E_ACCESSDENIED; zero and
            // negative values pass through unchanged.
            if (0 < x)
                return MAKE_HRESULT(true, 7 /*Win32*/, x);
            else
                return x;
        }
        #endregion
    }
}
