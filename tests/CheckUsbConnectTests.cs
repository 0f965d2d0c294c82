/*
 * Tests CheckUsbConnect.CheckUsbEnable against USBCheck answers and WMI objects that StandInFiles
 * writes before each case and deletes after it, so every case asserts a single boolean from the
 * two files it wrote.
 */
using Xunit;

namespace TouchScreenFirmwareUpdateTool.Tests
{
    public class CheckUsbConnectTests : StandInFiles
    {
        /// <summary>
        /// One working root hub, found through the second of its two hardware IDs.
        /// </summary>
        private const string ROOT_HUB = """
            { "Win32_PNPEntity": [ { "HardwareID": [ "PCI\\VEN_8086", "USB\\ROOT_HUB30&VID8086&PID1E31" ], "Status": "OK" } ] }
            """;

        [Fact]
        public void ADisabledPortIsNotEnabledWhateverWmiLists()
        {
            // With "0 1", the check fails even though WMI lists a working root hub.
            Write(USB_FILE, "0 1");
            Write(WMI_FILE, ROOT_HUB);

            Assert.False(new CheckUsbConnect().CheckUsbEnable());
        }

        [Theory]
        [InlineData("OK", true)]
        [InlineData("Error", false)]
        public void SuperSpeedNeedsAWorkingRootHub(string status, bool expected)
        {
            Write(USB_FILE, "1 1");
            // Only the Status value changes, so "Error" marks the same hub as not working.
            Write(WMI_FILE, ROOT_HUB.Replace("\"OK\"", "\"" + status + "\""));

            Assert.Equal(expected, new CheckUsbConnect().CheckUsbEnable());
        }

        [Theory]
        [InlineData("VID_8087&PID_0024", true)]
        [InlineData("VID_8087&PID_0025", false)]
        public void HighSpeedNeedsTheDeviceOnItsControllerWorking(string device, bool expected)
        {
            Write(USB_FILE, "1 0");
            // The replace puts the same ID in Dependent and __PATH, so only the ID decides:
            // PID_0024 passes, PID_0025 fails.
            Write(WMI_FILE, """
                {
                  "Win32_USBControllerDevice": [ { "Dependent": "USB\\DEVICE", "Antecedent": "PCI\\VEN_8086&DEV_1E26" } ],
                  "Win32_PNPEntity": [ { "__PATH": "USB\\DEVICE", "Status": "OK" } ]
                }
                """.Replace("DEVICE", device));

            Assert.Equal(expected, new CheckUsbConnect().CheckUsbEnable());
        }
    }
}
