using System;
using System.IO;
using Xunit;

// The stand-ins read their files from the working directory, so tests that write them run one
// after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TouchScreenFirmwareUpdateTool.Tests
{
    /// <summary>
    /// Writes the stand-ins' files (the panel's versions, USBCheck's answers, WMI's objects) for
    /// one test and removes them after it.
    /// </summary>
    public abstract class StandInFiles : IDisposable
    {
        protected const string PANEL_FILE = "Elan_ApCommand.txt";
        protected const string USB_FILE = "USBCheck.txt";
        protected const string WMI_FILE = "wmi.json";

        protected void Write(string fileName, string text)
        {
            if (text != null)
            {
                File.WriteAllText(fileName, text);
            }
        }

        public void Dispose()
        {
            File.Delete(PANEL_FILE);
            File.Delete(USB_FILE);
            File.Delete(WMI_FILE);
        }
    }
}
