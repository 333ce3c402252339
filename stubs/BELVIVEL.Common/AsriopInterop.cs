// Stand-in for the licence component of BELVIVEL.Common, the maker's shared assembly, which can't
// be had. Its licence server can't be reached, so the forced check always refuses and stores
// nothing, and the stored state is always unlicensed. No key, setting or date passes it.
namespace BELVIVEL.Common
{
    /// <summary>
    /// A value other than TRUE, such as the default 0, means not activated.
    /// </summary>
    public enum ACTIVATION
    {
        TRUE = 1
    }

    public struct INTEROP_SERIALNUMBERDATA
    {
        public string sNumber;
        public int nTrialDaysLeft;
        public ACTIVATION nActivationState;
        public int nSubDaysLeft;
        public int nMaxActivations;
        public int nCurrentActivations;
        public bool bAutoRenewalOn;
    }

    public static class AsriopInterop
    {
        const int E_FAIL = unchecked((int)0x80004005);

        /// <summary>
        /// The forced server check: the server can't be reached, so it refuses and stores nothing.
        /// </summary>
        public static int UCSD()
        {
            return E_FAIL;
        }

        /// <summary>
        /// Reports the stored serial number data: no serial, not activated, trial over, subscription
        /// state unknown, no activations and no auto renewal.
        /// </summary>
        public static int GSND(ref INTEROP_SERIALNUMBERDATA data)
        {
            data.sNumber = "";
            data.nTrialDaysLeft = -1;
            data.nActivationState = default(ACTIVATION);
            data.nSubDaysLeft = int.MinValue;
            data.nMaxActivations = 0;
            data.nCurrentActivations = 0;
            data.bAutoRenewalOn = false;
            return 0;
        }
    }
}
