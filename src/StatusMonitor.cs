/*
 * Declares cdecl entry points into a native status-monitoring library, together with the enums
 * they take or return: system-health categories and a four-level fragmentation rating numbered 0
 * to 3. Callers reach every function directly through the static class, which keeps no managed
 * state.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace WPFData
{
    #region Internal Enums
    public enum SYSTEM_HEALTH_CATEGORY
    {
        /// <summary>
        /// Later members take implicit consecutive values, so MAINTENANCE is 1 and OPTIMIZATION is
        /// 2; reordering them changes the number the native side receives.
        /// </summary>
        SECURITY = 0,
        MAINTENANCE,
        OPTIMIZATION
    }
    public enum FRAGMENTATION_RATING_ENUM
    {
        None_FRAGMENTATION_RATING_ENUM,    /*Value = 0*/
        Low_FRAGMENTATION_RATING_ENUM,     /*Value = 1*/
        Medium_FRAGMENTATION_RATING_ENUM,  /*Value = 2*/
        High_FRAGMENTATION_RATING_ENUM     /*Value = 3*/
    };
    #endregion

    #region StatusMonitor static class
    public static class StatusMonitor
    {
        [DllImport("StatusMonitor.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Double GetSystemHealthPercentage( SYSTEM_HEALTH_CATEGORY category );

        [DllImport("StatusMonitor.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetProblemsCount();

        [DllImport("StatusMonitor.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetSmartProblemsCount();

        /// <summary>
        /// The caller supplies the StringBuilder as the native write buffer and should give it a
        /// capacity of at least bufferSize characters.
        /// </summary>
        [DllImport("StatusMonitor.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetSmartProblem(StringBuilder problem, Int32 bufferSize);

        [DllImport("StatusMonitor.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean IsScanNeeded();

        [DllImport("StatusMonitor.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int64 LastScanRunTime();

        [DllImport("StatusMonitor.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SetCategoryToFix( SYSTEM_HEALTH_CATEGORY category );

        [DllImport("StatusMonitor.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean HasUserRunScanOrFix();

        /// <summary>
        /// With no CharSet set, the Char drive letter is marshaled as a one-byte ANSI character,
        /// and the native call writes all three out values.
        /// </summary>
        [DllImport("StatusMonitor.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern Boolean
        GetFragmentationPercentageFromTask(
			Char DriveLetter_Char,
            out UInt32 pFragmentationPercentage_UInt32,
            out FRAGMENTATION_RATING_ENUM p_FRAGMENTATION_RATING_ENUM,
			out UInt32 pAsOfUniversalTimeInSecondsSince1970_UInt32 );

    }
    #endregion
}
