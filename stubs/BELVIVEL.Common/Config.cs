// Stand-in for Config of BELVIVEL.Common, the maker's shared assembly, which can't be had.
// It reads the settings from the appSettings of the host application's configuration file.
using System.Configuration;

namespace BELVIVEL.Common
{
    public static class Config
    {
        public static string ProductName
        {
            get { return ConfigurationManager.AppSettings["ProductName"] ?? ""; }
        }

        public static string CompanyNameEx
        {
            get { return ConfigurationManager.AppSettings["CompanyNameEx"] ?? ""; }
        }

        public static string Product
        {
            get { return ConfigurationManager.AppSettings["Product"] ?? ""; }
        }

        /// <summary>
        /// A setting that is missing or not a bool gives the default passed in.
        /// </summary>
        public static bool GetValue(string strName, bool bDefault)
        {
            bool bValue;
            return bool.TryParse(ConfigurationManager.AppSettings[strName], out bValue) ? bValue : bDefault;
        }
    }
}
