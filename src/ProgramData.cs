using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Threading;
using System.Runtime.InteropServices;
using System.IO;

namespace WPFData
{
  /// <summary>
  /// Contains all data that is displayed inside the UI.
  /// </summary>
  public class ProgramData : INotifyPropertyChanged
  {

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Held while Refresh or RefreshSerialNumberData updates the data, so two updates never write
    /// the fields at the same time.
    /// </summary>
    static readonly object m_oUpdateLock = new object();
    /// <summary>
    /// Built once, when the type is first used. The constructor runs a full UpdateData on whichever
    /// thread first touches the type. No handler can be attached yet, so that first fill raises no
    /// PropertyChanged events.
    /// </summary>
    static ProgramData m_oProgramData = new ProgramData();
    #region Private Properties
    string m_strProductName;
    string m_strCompanyName;

    bool m_bIsFixIt;
    bool m_bIsFixItENU;
    string m_strTrademark;

    string m_strVersion;
    uint m_nThreatsNeutralized;
    uint m_nIntrusionsBlocked;
    uint m_nRegistryRepairs;
    uint m_nStartupAppsStopped;
    double m_dOptimizationPercentage;
    double m_dSecurityPercentage;
    double m_dMaintenancePercentage;
    int m_iProblemsCount;
    int m_iSmartProblemsCount;
    string m_strSmartProblemInfo;
    bool m_bScanNeeded;
    DateTime m_dtLastScanRun;
    string m_strSerialNumber;
    int m_iTrialDaysLeft;
    DateTime m_dtTrialEndOn;
    bool m_bIsTrial;
    bool m_bIsAutoRenewalOn;
    bool m_bIsSubscriptionStateKnown;
    int m_iSubDaysLeft;
    DateTime m_dtSubscriptionEndOn;
    bool m_bIsAuthenticated;
    bool m_bIsNotAuthenticated;
    int m_iMaxActivations;
    int m_iCurrentActivations;
    bool m_bHasUserRunScanOrFix;
    bool m_bShowTrademarkText;
    bool m_bUseOnlineHelp;

    #endregion
    /// <summary>
    /// Constructor is private so a singelton will be created.
    /// </summary>
    private ProgramData()
    {
      UpdateData();
    }

    #region Public Properties
    /// <summary>
    /// Gets the ProgramData.
    /// </summary>
    public static ProgramData Current
    {
      get { return m_oProgramData; }
    }

    /// <summary>
    /// Name of the product without company name.
    /// </summary>
    public string ProductName
    {
      get { return m_strProductName; }
      private set
      {
        // Every setter returns early on an unchanged value, so PropertyChanged fires only on real
        // changes. Writing the same value again never refreshes a binding.
        if (String.Equals(m_strProductName, value))
          return;

        m_strProductName = value;
        OnPropertyChanged("ProductName");
      }
    }

    public string CompanyName
    {
      get { return m_strCompanyName; }
      private set
      {
        if (String.Equals(m_strCompanyName, value))
          return;

        m_strCompanyName = value;
        OnPropertyChanged("CompanyName");
      }
    }

    /// <summary>
    /// Are we running Fix-It
    /// </summary>
    public bool IsFixIt
    {
      get { return m_bIsFixIt; }
      private set
      {
        if (m_bIsFixIt == value)
          return;

        m_bIsFixIt = value;
        OnPropertyChanged("IsFixIt");
      }
    }

    /// <summary>
    /// Are we running Fix-It ENU (localized only for English).
    /// Used to determine in the marketing text has to be shown.
    /// </summary>
    public bool IsFixItENU
    {
      get { return m_bIsFixItENU; }
      private set
      {
        if (m_bIsFixItENU == value)
          return;

        m_bIsFixItENU = value;
        OnPropertyChanged("IsFixItENU");
      }
    }

    /// <summary>
    /// Trademark sign for the respective product
    /// </summary>
    public string Trademark
    {
      get { return m_strTrademark; }
      private set 
      {
        if (String.Equals(m_strTrademark, value))
          return;
        
        m_strTrademark = value;
        OnPropertyChanged("Trademark");
      }
    }

    /// <summary>
    /// The build version number of the product.
    /// </summary>
    public string Version
    {
      get { return m_strVersion; }
      private set 
      {
        if (String.Equals(m_strVersion, value))
          return;

        m_strVersion = value;
        OnPropertyChanged("Version");
      }
    }

    /// <summary>
    /// The number of threats the last AV scan has neutralized.
    /// </summary>
    public uint ThreatsNeutralized
    {
      get { return m_nThreatsNeutralized; }
      private set
      {
        if (m_nThreatsNeutralized == value)
          return;

        m_nThreatsNeutralized = value;
        OnPropertyChanged("ThreatsNeutralized");
      }
    }

    /// <summary>
    /// The number of intrusions that were blocked by the firewall.
    /// </summary>
    public uint IntrusionsBlocked
    {
      get { return m_nIntrusionsBlocked; }
      private set
      {
        if (m_nIntrusionsBlocked == value)
          return;

        m_nIntrusionsBlocked = value;
        OnPropertyChanged("IntrusionsBlocked");
      }
    }

    /// <summary>
    /// How many times the registry has been repaired.
    /// </summary>
    public uint RegistryRepairs
    {
      get { return m_nRegistryRepairs; }
      private set
      {
        if (m_nRegistryRepairs == value)
          return;

        m_nRegistryRepairs = value;
        OnPropertyChanged("RegistryRepairs");
      }
    }

    /// <summary>
    /// How many startup apps were blocked to run.
    /// </summary>
    public uint StartupAppsStopped
    {
      get { return m_nStartupAppsStopped; }
      private set
      {
        if (m_nStartupAppsStopped == value)
          return;

        m_nStartupAppsStopped = value;
        OnPropertyChanged("StartupAppsStopped");
      }
    }

    /// <summary>
    /// Points between 0-1 how optimized the system is.
    /// </summary>
    public double OptimizationPercentage
    {
      get { return m_dOptimizationPercentage; }
      private set
      {
        // Exact double comparison, so any difference, however small, raises a notification.
        if (m_dOptimizationPercentage == value)
          return;

        m_dOptimizationPercentage = value;
        OnPropertyChanged("OptimizationPercentage");
      }
    }

    /// <summary>
    /// Points between 0-1 how "secure" the sytem is.
    /// </summary>
    public double SecurityPercentage
    {
      get { return m_dSecurityPercentage; }
      private set
      {
        if (m_dSecurityPercentage == value)
          return;

        m_dSecurityPercentage = value;
        OnPropertyChanged("SecurityPercentage");
      }
    }

    /// <summary>
    /// Points between 0-1 how good is the maintenance of the system.
    /// </summary>
    public double MaintenancePercentage
    {
      get { return m_dMaintenancePercentage; }
      private set
      {
        if (m_dMaintenancePercentage == value)
          return;

        m_dMaintenancePercentage = value;
        OnPropertyChanged("MaintenancePercentage");
      }
    }

    /// <summary>
    /// How many system health problems are available.
    /// </summary>
    public int ProblemsCount
    {
      get { return m_iProblemsCount; }
      // Unlike most properties here, ProblemsCount, SmartProblemsCount and IsScanNeeded have
      // public setters. Values set from outside are overwritten by the next UpdateData.
      set
      {
        if (m_iProblemsCount == value)
          return;

        m_iProblemsCount = value;
        OnPropertyChanged("ProblemsCount");
      }
    }

    /// <summary>
    /// How many application problems are reported.
    /// </summary>
    public int SmartProblemsCount
    {
      get { return m_iSmartProblemsCount; }
      set
      {
        if (m_iSmartProblemsCount == value)
          return;

        m_iSmartProblemsCount = value;
        OnPropertyChanged("SmartProblemsCount");
      }
    }

    /// <summary>
    /// Text that shows the most important application problem.
    /// </summary>
    public string SmartProblemInfo
    {
      get { return m_strSmartProblemInfo; }
      private set
      {
        if (String.Equals(m_strSmartProblemInfo, value))
          return;

        m_strSmartProblemInfo = value;
        OnPropertyChanged("SmartProblemInfo");
      }
    }

    /// <summary>
    /// Is quick or standard scan needed?
    /// </summary>
    public bool IsScanNeeded
    {
      get { return m_bScanNeeded; }
      set
      {
        if (m_bScanNeeded == value)
          return;

        m_bScanNeeded = value;
        OnPropertyChanged("IsScanNeeded");
      }
    }

    /// <summary>
    /// Datetime when the last AV scan ended.
    /// </summary>
    public DateTime LastScanRun
    {
      get { return m_dtLastScanRun; }
      private set
      {
        if (DateTime.Equals(m_dtLastScanRun, value))
          return;

        m_dtLastScanRun = value;
        OnPropertyChanged("LastScanRun");
      }
    }

    /// <summary>
    /// Serial number of a blocker app, which is currently authenticated.
    /// </summary>
    public string SerialNumber
    {
      get { return m_strSerialNumber; }
      private set 
      {
        if (String.Equals(m_strSerialNumber, value))
          return;

        m_strSerialNumber = value;
        OnPropertyChanged("SerialNumber");
      }
    }

    /// <summary>
    /// How many days the trial period has for unauthenticated blockers.
    /// -1 for blocker trial period  has expired - this blocker is no longer available for free.
    /// </summary>
    public int TrialDaysLeft
    {
      get { return m_iTrialDaysLeft; }
      private set 
      {
        if (m_iTrialDaysLeft == value)
          return;

        m_iTrialDaysLeft = value;
        OnPropertyChanged("TrialDaysLeft");
      }
    }

    /// <summary>
    /// Date time for a trial expiration of a blocker application.
    /// </summary>
    public DateTime TrialEndsOn
    {
      get { return m_dtTrialEndOn; }
      private set 
      {
        if (DateTime.Equals(m_dtTrialEndOn, value))
          return;

        m_dtTrialEndOn = value;
        OnPropertyChanged("TrialEndsOn");
      }
    }

    /// <summary>
    /// Is the blocker in the trial period?
    /// </summary>
    public bool IsTrial
    {
      get { return m_bIsTrial; }
      private set 
      {
        if (m_bIsTrial == value)
          return;
        
        m_bIsTrial = value;
        OnPropertyChanged("IsTrial");
      }
    }

    /// <summary>
    /// Is the automatic subscription renewal turned on?
    /// </summary>
    public bool IsAutoRenewalOn
    {
      get { return m_bIsAutoRenewalOn; }
      private set 
      {
        if (m_bIsAutoRenewalOn == value)
          return;
        
        m_bIsAutoRenewalOn = value;
        OnPropertyChanged("IsAutoRenewalOn");
      }
    }

    /// <summary>
    /// Is the subscription state of the subscription known?
    /// </summary>
    public bool IsSubscriptionStateKnown
    {
      get { return m_bIsSubscriptionStateKnown; }
      private set 
      {
        if (m_bIsSubscriptionStateKnown == value)
          return;
        
        m_bIsSubscriptionStateKnown = value;
        OnPropertyChanged("IsSubscriptionStateKnown");
      }
    }

    /// <summary>
    /// How many days left until the subscription expires for authenticated blockers.
    /// </summary>
    public int SubscriptionDaysLeft
    {
      get { return m_iSubDaysLeft; }
      private set 
      {
        if (m_iSubDaysLeft == value)
          return;
        
        m_iSubDaysLeft = value;
        OnPropertyChanged("SubscriptionDaysLeft");
      }
    }

    /// <summary>
    /// Date time, when the subscription ends for an authenticated blocker.
    /// </summary>
    public DateTime SubscriptionEndsOn
    {
      get { return m_dtSubscriptionEndOn; }
      private set 
      {
        if (DateTime.Equals(m_dtSubscriptionEndOn, value))
          return;
        
        m_dtSubscriptionEndOn = value;
        OnPropertyChanged("SubscriptionEndsOn");
      }
    }

    /// <summary>
    /// Is the current serial number a verified paid subscriptoin?
    /// </summary>
    public bool IsAuthenticated
    {
      get { return m_bIsAuthenticated; }
      private set
      {
        if (m_bIsAuthenticated == value)
          return;

        m_bIsAuthenticated = value;
        OnPropertyChanged("IsAuthenticated");
      }
    }

    /// <summary>
    /// Is the current serial number not a verified subscriptoin?
    /// </summary>
    public bool IsNotAuthenticated
    {
      get { return m_bIsNotAuthenticated; }
      private set
      {
        if (m_bIsNotAuthenticated == value)
          return;

        m_bIsNotAuthenticated = value;
        OnPropertyChanged("IsNotAuthenticated");
      }
    }

    /// <summary>
    /// The serial number has an max. number of activations, which is stored here.
    /// </summary>
    public int MaxActivations
    {
      get { return m_iMaxActivations; }
      private set
      {
        if (m_iMaxActivations == value)
          return;

        m_iMaxActivations = value;
        OnPropertyChanged("MaxActivations");
      }
    }

    /// <summary>
    /// The serial number has an current number of activations, which is stored here.
    /// </summary>
    public int CurrentActivations
    {
      get { return m_iCurrentActivations; }
      private set
      {
        if (m_iCurrentActivations == value)
          return;

        m_iCurrentActivations = value;
        OnPropertyChanged("CurrentActivations");
      }
    }
    
    /// <summary>
    /// Has the user already run a scan or a fix operation?
    /// </summary>
    public bool HasUserRunScanOrFix
    {
      get { return m_bHasUserRunScanOrFix; }
      private set
      {
        if (m_bHasUserRunScanOrFix == value)
          return;

        m_bHasUserRunScanOrFix = value;
        OnPropertyChanged("HasUserRunScanOrFix");
      }
    }

    /// <summary>
    /// Stores whether the user has run a scan or a fix operation.
    /// </summary>
    /// <param name="bValue">The new value for HasUserRunScanOrFix</param>
    public void SetUserRunScannOrFix(bool bValue)
    {
      // Compares with the value last read back, so an unchanged flag causes no store write.
      if (bValue == HasUserRunScanOrFix)
        return;

      using (CPropMgrProxy proxy = new CPropMgrProxy())
      {
        proxy.Open("StatusMonitor", 1u);
        // Stored as DWORD 1 or 0 under StatusMonitor, where StatusMonitor.HasUserRunScanOrFix
        // reads it back.
        proxy.SetDWORD("UserInitiated", (uint)(bValue ? 1 : 0));
      }
      
      // The property is not set here. It changes only once the background refresh reads the stored
      // flag back.
      Refresh();
    }

    /// <summary>
    /// Do the AV DLLs exist?
    /// </summary>
    public bool HasAV
    {
      get
      {
        // All three DLLs must be present. The paths are relative, so they resolve against the
        // process's current directory.
        return File.Exists("ACME.dll")
          && File.Exists("ACMEAPTask.dll")
          && File.Exists("ACMEEMTask.dll");
      }
    }

    /// <summary>
    /// Gets the path to user guide pdf of the current product or empty string if not present.
    /// </summary>
    public string UserGuide
    {
      get
      {
        // This is also relative to the current directory. It returns the empty string when the
        // file is absent.
        if (File.Exists(BELVIVEL.Common.Config.Product + ".pdf"))
          return BELVIVEL.Common.Config.Product + ".pdf";

        return "";
      }
    }

    /// <summary>
    /// Show the trademark text?
    /// </summary>
    public bool ShowTrademarkText
    {
      get { return m_bShowTrademarkText; }
      private set
      {
        if (ShowTrademarkText == value)
          return;

        m_bShowTrademarkText = value;
        OnPropertyChanged("ShowTrademarkText");
      }
    }

    /// <summary>
    /// Use the online help?
    /// </summary>
    public bool UseOnlineHelp
    {
      get { return m_bUseOnlineHelp; }
      private set
      {
        if (m_bUseOnlineHelp == value)
          return;

        m_bUseOnlineHelp = value;
        OnPropertyChanged("UseOnlineHelp");
      }
    }
    #endregion
    /// <summary>
    /// Update all data.
    /// </summary>
    public void UpdateData()
    {
      // In the designer no native store or interop is reached. Only fixed sample values are set,
      // then the method returns.
      if (IsInDesignMode)
      {
        // set design mode data those are shown in VS designer
        IntrusionsBlocked = 1234;
        // IsAuthenticated and IsNotAuthenticated are kept opposite here too, as UpdateSerialData
        // does.
        IsAuthenticated = true;
        IsNotAuthenticated = false;
        IsScanNeeded = false;
        IsTrial = false;
        LastScanRun = DateTime.Now.AddDays(-5);
        MaintenancePercentage = 0;
        OptimizationPercentage = .5;
        ProblemsCount = 10;
        ProductName = "SSDesigner";
        CompanyName = "Telranix";
        IsFixIt = false;
        Trademark = "";
        RegistryRepairs = 1967;
        SecurityPercentage = 1;
        SerialNumber = "123-456-789-DESIGN";
        SmartProblemInfo = null;
        StartupAppsStopped = 7;
        SubscriptionDaysLeft = 5;
        // This must follow the SubscriptionDaysLeft assignment, because the date is derived from
        // it: 5 days gives today plus 5.
        SubscriptionEndsOn = DateTime.Now.AddDays(SubscriptionDaysLeft);
        IsAutoRenewalOn = false;
        ThreatsNeutralized = 42;
        TrialDaysLeft = -1;
        TrialEndsOn = DateTime.MinValue;
        Version = "1.9.6.7";
        HasUserRunScanOrFix = true;
        ShowTrademarkText = false;
        UseOnlineHelp = true;
        MaxActivations = 5;
        CurrentActivations = 1;
        return;
      }

      ProductName = BELVIVEL.Common.Config.ProductName;
      CompanyName = BELVIVEL.Common.Config.CompanyNameEx;

      Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
      // The match is case-sensitive on the product name text.
      IsFixIt = ProductName.Contains("Fix-It");

      // This uses the culture of the thread running UpdateData. When called through Refresh, that
      // is the worker thread's culture.
      IsFixItENU = IsFixIt && Thread.CurrentThread.CurrentCulture.ThreeLetterISOLanguageName == "eng";

      // SystemSuite is the only product which uses the "registered" sign instead of the "trademark" sign
      if (ProductName == "SystemSuite")
        Trademark = "®";
      else
        Trademark = "™";

      // update the registy data
      ThreatsNeutralized = GetStatusValueFromStorage("Malware Treated");
      IntrusionsBlocked = GetStatusValueFromStorage("Traffic Blocked");
      RegistryRepairs = GetStatusValueFromLog(EVENT_ID_BUCKET.REGISTRY_REPAIRS, REPORT_CATEGORY.BUCKET_MAINTENANCE);
      StartupAppsStopped = GetStatusValueFromLog(EVENT_ID_BUCKET.STARTUP_APPS_BLOCKED, REPORT_CATEGORY.BUCKET_MAINTENANCE);

      IsScanNeeded = StatusMonitor.IsScanNeeded();

      // Stays DateTime.MinValue when the monitor reports 0 or a negative time, which stands for no
      // scan recorded.
      DateTime dtLastScanRun = DateTime.MinValue;
      long nTimeInSeconds = StatusMonitor.LastScanRunTime();
      if (nTimeInSeconds > 0)
        dtLastScanRun = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(nTimeInSeconds).ToLocalTime();
      LastScanRun = dtLastScanRun;

      UpdateSerialData(false);

      // update the system health
      ProblemsCount = StatusMonitor.GetProblemsCount();
      SmartProblemsCount = StatusMonitor.GetSmartProblemsCount();

      // The buffer's capacity is passed along so the native call knows how many characters it may
      // write (512).
      StringBuilder sbSmartProblemInfo = new StringBuilder(512);
      StatusMonitor.GetSmartProblem(sbSmartProblemInfo, sbSmartProblemInfo.Capacity);
      SmartProblemInfo = sbSmartProblemInfo.ToString();

      // check if scan and or fix operation has ever started
      HasUserRunScanOrFix = StatusMonitor.HasUserRunScanOrFix();
      // Until a scan or fix has run, the stored health percentages are ignored and all three
      // scores are shown as 0.
      if (!HasUserRunScanOrFix)
      {
        // set everything to low (=> red or yellow) as long as the user has not even
        // run a scan or a fix
        OptimizationPercentage = 0;
        SecurityPercentage = 0;
        MaintenancePercentage = 0;
      }
      else
      {
        OptimizationPercentage = StatusMonitor.GetSystemHealthPercentage(SYSTEM_HEALTH_CATEGORY.OPTIMIZATION);
        SecurityPercentage = StatusMonitor.GetSystemHealthPercentage(SYSTEM_HEALTH_CATEGORY.SECURITY);
        MaintenancePercentage = StatusMonitor.GetSystemHealthPercentage(SYSTEM_HEALTH_CATEGORY.MAINTENANCE);
      }

      // The fallbacks apply when the config has no value: no trademark text, and online help on.
      ShowTrademarkText = BELVIVEL.Common.Config.GetValue("ShowTrademark", false);
      UseOnlineHelp = BELVIVEL.Common.Config.GetValue("UseOnlineHelp", true);
    }

    /// <summary>
    /// Update serial number data.
    /// </summary>
    /// <param name="bForceServerCheck">If the server check should be forced, else we would just get the stored values.</param>
    public void UpdateSerialData(bool bForceServerCheck)
    {
      // Only a forced check calls UCSD before the stored values are read with GSND. Otherwise this
      // reads what is already stored.
      if (bForceServerCheck)
        BELVIVEL.Common.AsriopInterop.UCSD();

      BELVIVEL.Common.INTEROP_SERIALNUMBERDATA data = new BELVIVEL.Common.INTEROP_SERIALNUMBERDATA();
      BELVIVEL.Common.AsriopInterop.GSND(ref data);

      SerialNumber = data.sNumber;
      TrialDaysLeft = data.nTrialDaysLeft;
      // The end date follows from the day count: 10 days left gives today plus 10, and -1 gives
      // yesterday.
      TrialEndsOn = DateTime.Today.AddDays(TrialDaysLeft);
      // A count of 0 still counts as trial (last day). Only negative values such as -1 mean the
      // trial has ended.
      IsTrial = TrialDaysLeft >= 0;

      IsAuthenticated = BELVIVEL.Common.ACTIVATION.TRUE == data.nActivationState;
      // This is always the exact complement of IsAuthenticated, so views can bind to either state
      // directly.
      IsNotAuthenticated = !(BELVIVEL.Common.ACTIVATION.TRUE == data.nActivationState);
      // int.MinValue is the marker for an unknown subscription state. SubscriptionDaysLeft still
      // takes that raw value below.
      IsSubscriptionStateKnown = !(data.nSubDaysLeft == int.MinValue);

      SubscriptionDaysLeft = data.nSubDaysLeft;
      MaxActivations = data.nMaxActivations;
      CurrentActivations = data.nCurrentActivations;

      IsAutoRenewalOn = data.bAutoRenewalOn;

      // AddDays throws ArgumentOutOfRangeException when the result falls outside the DateTime
      // range. Any such result ends up as DateTime.MaxValue.
      try
      {
        SubscriptionEndsOn = DateTime.Today.AddDays(SubscriptionDaysLeft);
      }
      catch (System.ArgumentOutOfRangeException)
      {
        // whenever the expiration date really extends the max date of .NET
        // just use the max date in that situation
        SubscriptionEndsOn = DateTime.MaxValue;
      }
    }
    /// <summary>
    /// Refresh the data in the worker thread.
    /// </summary>
    public static void Refresh()
    {
      // UpdateData runs on a new thread, so every PropertyChanged it raises fires on that thread,
      // not the UI thread. The call returns before any value is updated, and a second Refresh
      // waits for the first one's UpdateData to finish.
      Thread t = new Thread(() => { lock (m_oUpdateLock) ProgramData.Current.UpdateData(); });
      t.Start();
    }

    /// <summary>
    /// Refresh the serial number data with a forced server check.
    /// </summary>
    public static void RefreshSerialNumberData()
    {
      // This runs on the calling thread, after any running Refresh, and the forced server check
      // finishes before it returns.
      lock (m_oUpdateLock)
        ProgramData.Current.UpdateSerialData(true);
    }

    /// <summary>
    /// Zeroes the two stored counters and records the current time as StatusStartTime.
    /// GetStatusValueFromLog counts log events from that time, so registry repairs and stopped
    /// startup apps restart from this point too.
    /// </summary>
    public static void ResetDataCounters()
    {
      using (CPropMgrProxy prxVarStore = new CPropMgrProxy())
      {
        prxVarStore.Open("QuickStatus", 1u);
        prxVarStore.SetDWORD("Malware Treated", 0);
        prxVarStore.SetDWORD("Traffic Blocked", 0);

        SYSTEMTIME st = new SYSTEMTIME();
        st.FromDateTime(DateTime.Now);

        // Pinned so the boxed SYSTEMTIME keeps a fixed address while SetStruct reads from it. It
        // is freed only after the call returns.
        GCHandle gch = GCHandle.Alloc(st, GCHandleType.Pinned);
        IntPtr pUnmanagedData = gch.AddrOfPinnedObject();

        prxVarStore.SetStruct("StatusStartTime", pUnmanagedData, (UInt32)Marshal.SizeOf(st));
        gch.Free();
      }

      // The displayed figures update asynchronously after the reset.
      Refresh();
    }

    /// <summary>
    /// Get the number of total malware treated or blocked traffic
    /// </summary>
    /// <param name="strEventName">The name of the event</param>
    /// <returns>the total</returns>
    static uint GetStatusValueFromStorage(string strEventName)
    {
      using (CPropMgrProxy prxVarStore = new CPropMgrProxy())
      {
        prxVarStore.Open("QuickStatus", 1u);
        // Starts at 0, which is what is returned if GetDWORD does not write it.
        UInt32 nValue = 0;
        prxVarStore.GetDWORD(strEventName, ref nValue);
        return nValue;
      }
    }

    /// <summary>
    /// Get all reported bucket values of the log since the program has been started.
    /// </summary>
    /// <param name="bucketId">Which bucket to query, e.g. startup aps</param>
    /// <param name="category">Which category to query e.g. maintenance</param>
    /// <returns>How often an event happened</returns>
    static uint GetStatusValueFromLog(EVENT_ID_BUCKET bucketId, REPORT_CATEGORY category)
    {
      // startTime stays IntPtr.Zero when the store cannot be opened or StatusStartTime cannot be
      // read. Zero is then what the logger receives as its start time.
      IntPtr value = IntPtr.Zero; GCHandle ptrManagedData = new GCHandle();
      IntPtr startTime = IntPtr.Zero;

      using (CPropMgrProxy propval = new CPropMgrProxy())
      {
        // get the time when the program has been started
        if (HRESULT.SUCCEEDED(propval.Open("QuickStatus", 1u)))
        {
          // we cannot just retrieve the data as a byte array here, we need to pass it as a native structure to interop
          // and for that we need to do some marshalling
          SYSTEMTIME sTime = new SYSTEMTIME();
          if (HRESULT.SUCCEEDED(propval.GetStruct("StatusStartTime", ref sTime, (UInt32)Marshal.SizeOf(sTime))))
          {
            // Allocate pinned memory in the managed heap for our structure  
            ptrManagedData = GCHandle.Alloc(sTime, GCHandleType.Pinned);
            // Get the address of this memory as an IntPtr
            startTime = ptrManagedData.AddrOfPinnedObject();
          }
        }

        Logger.LogHelper_GetBucketValue(startTime, IntPtr.Zero, bucketId, category, out value);
        // The handle is allocated only when StatusStartTime was read, so the free is guarded. It
        // happens after the logger call because the logger reads through the pinned address.
        if (ptrManagedData.IsAllocated)
          ptrManagedData.Free();
      }
      // The count comes back in the pointer-sized out value and is narrowed to 32 bits before
      // becoming a uint.
      return (uint)value.ToInt32();
    }

    private bool IsInDesignMode
    {
      // The designer overrides the default of IsInDesignModeProperty to true. A running
      // application leaves it false, so reading the default on DependencyObject tells the two
      // apart without needing an element instance.
      get { return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue; }
    }

    #region Implementation of INotifyPropertyChanged
    /// <summary>
    /// The event gets fired if a property is changed.
    /// Triggers the bindings inside the UI to update.
    /// </summary>
    public virtual void OnPropertyChanged(string propertyName)
    {
      // Copied to a local first so a handler removed on another thread between the null check and
      // the call cannot cause a null invocation.
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
  }
}
