/*
 * Wraps a native variable store in PropMgr.dll. Open obtains a handle, each getter and setter
 * passes that handle and a variable name to the matching export, and Dispose closes it. The handle
 * field is the only state, so Open must come first, and every call until Dispose works on the same
 * store. The native HRESULTs are returned unchanged for callers to test.
 */
using System;
using System.Runtime.InteropServices;

namespace WPFData
{
    #region CPropMgrProxy class
    /// <summary>
    /// Managed proxy of the native property manager, the variable store that the native status
    /// monitor reads too. Each call is forwarded and returns the native HRESULT. Dispose closes the
    /// store that Open opened.
    /// </summary>
    public class CPropMgrProxy : IDisposable
    {
        /// <summary>
        /// Stays IntPtr.Zero until Open fills it, and Dispose sets it back to Zero.
        /// </summary>
        IntPtr m_hStore = IntPtr.Zero;

        public int Open(string strStore, uint nFlags)
        {
            return PropMgr_Open(strStore, nFlags, out m_hStore);
        }

        public int GetDWORD(string strName, ref uint nValue)
        {
            return PropMgr_GetDWORD(m_hStore, strName, ref nValue);
        }

        public int SetDWORD(string strName, uint nValue)
        {
            return PropMgr_SetDWORD(m_hStore, strName, nValue);
        }

        public int GetStruct(string strName, ref SYSTEMTIME value, uint nSize)
        {
            return PropMgr_GetStruct(m_hStore, strName, ref value, nSize);
        }

        /// <summary>
        /// Takes raw memory rather than a typed struct, so the caller must keep pData pinned for
        /// the call and nSize must match its byte count, as the tests do with a pinned GCHandle.
        /// </summary>
        public int SetStruct(string strName, IntPtr pData, uint nSize)
        {
            return PropMgr_SetStruct(m_hStore, strName, pData, nSize);
        }

        public void Dispose()
        {
            // Closes only a handle that Open produced, and ignores the close result; clearing the
            // handle afterwards makes a second Dispose do nothing.
            if (m_hStore != IntPtr.Zero)
                PropMgr_Close(m_hStore);
            m_hStore = IntPtr.Zero;
        }

        [DllImport("PropMgr.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int PropMgr_Open(string store, uint flags, out IntPtr hStore);

        [DllImport("PropMgr.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int PropMgr_Close(IntPtr hStore);

        [DllImport("PropMgr.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int PropMgr_GetDWORD(IntPtr hStore, string name, ref uint value);

        [DllImport("PropMgr.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int PropMgr_SetDWORD(IntPtr hStore, string name, uint value);

        [DllImport("PropMgr.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int PropMgr_GetStruct(IntPtr hStore, string name, ref SYSTEMTIME data, uint size);

        [DllImport("PropMgr.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int PropMgr_SetStruct(IntPtr hStore, string name, IntPtr data, uint size);
    }
    #endregion
}
