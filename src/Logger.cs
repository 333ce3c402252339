/*
 * Declares the report categories and bucket event identifiers passed to a native logging library,
 * and its single cdecl entry point. That entry point reads one bucket value for an event over a
 * time span given by two native pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace WPFData
{
    #region Report Category
    public enum REPORT_CATEGORY
    {
        UNDEFINED = 0,

        NONE = 1,
        MAINTENANCE = 2,
        SECURITY = 3,
        ACTIVE_INTELLIGENCE = 4,

        BUCKET_MAINTENANCE = 5,
        BUCKET_SECURITY = 6,
        BUCKET_ACTIVE_INTELLIGENCE = 7
    }
    #endregion

    #region Report Log Constants
    public enum EVENT_ID_BUCKET
    {
        //
        // Category: MAINTENANCE
        //
        STARTUP_APPS_BLOCKED = 184680448,
        REGISTRY_REPAIRS = 184877056,
        ENHANCEMENTS = 185073664,
        STORAGE_RECOVERED = 185270272,
        FILES_DELETED = 185466880,

        //
        // Category: SECURITY
        //
        AV_AS_ITEMS_SCANNED = 186777600,
        AV_AS_THREATS_FOUND = 186974208,

        ACTIVE_DEFENSE_PROMPTS = 187170816,

        FIREWALL_PACKETS_SCANNED = 187367424,
        FIREWALL_INTRUSIONS_BLOCKED = 187564032,

        //
        // Category: MAINTENANCE/SECURITY combined!
        //
        PROBLEMS_FIXED = 188874752,
    }
    #endregion

    #region Static External Class
    public static class Logger
    {
        /// <summary>
        /// The result comes back through the out IntPtr pBucketValue, and both enum arguments are
        /// marshaled as their underlying int values, so the enum numbers must match what the native
        /// side expects.
        /// </summary>
        [DllImport("MXLogger.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int
        LogHelper_GetBucketValue(IntPtr fromTime, IntPtr toTime, EVENT_ID_BUCKET eventId, REPORT_CATEGORY category, out IntPtr pBucketValue );

    }
    #endregion



}
