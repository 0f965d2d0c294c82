/*
 * Decides whether USB is usable by combining a native USBCheck.dll check with WMI queries of the
 * Windows device tree. CheckUsbEnable runs the native isUsbEnable first. If that passes,
 * isSuperSpeedUsb picks one of two WMI checks. One looks for a root hub by hardware ID; the other
 * links a controller association to its PnP device and checks that device's status.
 */
using System.Windows;
using System;
using System.Linq;

namespace TouchScreenFirmwareUpdateTool
{
    class CheckUsbConnect
    {
        [System.Runtime.InteropServices.DllImport(@"USBCheck.dll")]
        public static extern int isUsbEnable();
        [System.Runtime.InteropServices.DllImport(@"USBCheck.dll")]
        public static extern int isSuperSpeedUsb();
        /// <summary>
        /// Short-circuits: WMI is queried only when isUsbEnable returns nonzero.
        /// </summary>
        public bool CheckUsbEnable()
        {
            return isUsbEnable() != 0 && CheckDeviceManUsbEnable();
        }

        private bool CheckHighSpeedUsbEnable()
        {
            System.Management.ManagementObjectSearcher searcher = null;
            System.Management.ManagementObjectCollection results = null;

            searcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_USBControllerDevice");
            results = searcher.Get();
            string strDependent = "";
            foreach (System.Management.ManagementObject o in results)
            {
                // Keeps the object path of the first association whose dependent and antecedent
                // contain both ID substrings.
                if (((string)o["Dependent"]).Contains("VID_8087&PID_0024") && ((string)o["Antecedent"]).Contains("VEN_8086&DEV_1E26"))
                {
                    strDependent = (string)o["Dependent"];
                    break;
                }
            }
            if (strDependent == "")
            {
                return false;
            }
            searcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_PNPEntity");
            results = searcher.Get();
            foreach (System.Management.ManagementObject o in results)
            {
                // That path must equal a PnP entity's __PATH exactly, and only a status of OK
                // gives true.
                if (((string)o["__PATH"] == strDependent) && "OK" == (string)o["Status"])
                {
                    return true;
                }
            }
            return false;
        }
        private bool CheckDeviceManUsbEnable()
        {
            // Only a return of exactly 1 selects the super-speed check; any other value uses the
            // high-speed one.
            if (isSuperSpeedUsb() == 1)
            {
                return CheckSuperSpeedUsbEnable();
            }
            else
            {
                return CheckHighSpeedUsbEnable();
            }
        }
        private bool CheckSuperSpeedUsbEnable()
        {
            System.Management.ManagementObjectSearcher searcher = null;
            System.Management.ManagementObjectCollection results = null;

            searcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_PNPEntity");
            results = searcher.Get();
            foreach (System.Management.ManagementObject o in results)
            {
                // Entities without HardwareID are skipped.
                if (o["HardwareID"] != null)
                {
                    string[] strHw = (string[])o["HardwareID"];
                    foreach (string strHardwareId in strHw)
                    {
                        if (("USB\\ROOT_HUB30&VID8086&PID1E31" == strHardwareId) || ("IUSB3\\ROOT_HUB30&VID_8086&PID_1E31" == strHardwareId))
                        {
                            // A non-OK match ends only the inner loop, so a later matching entity
                            // with OK status can still return true.
                            if (!("OK" == (string)o["Status"]))
                            {
                                break;
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
