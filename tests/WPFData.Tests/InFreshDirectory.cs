using System;
using System.IO;

namespace WPFData.Tests
{
    /// <summary>
    /// Runs each test in a new, empty current directory, where the native stand-ins keep their
    /// VarStore/ and log.
    /// </summary>
    public abstract class InFreshDirectory : IDisposable
    {
        readonly string m_strOldDirectory = Directory.GetCurrentDirectory();
        readonly string m_strDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        protected InFreshDirectory()
        {
            Directory.CreateDirectory(m_strDirectory);
            Directory.SetCurrentDirectory(m_strDirectory);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(m_strOldDirectory);
            Directory.Delete(m_strDirectory, true);
        }
    }
}
