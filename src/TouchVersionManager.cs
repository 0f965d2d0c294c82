/*
 * Reads the touch controller's current firmware and boot code versions through Elan_ApCommand.dll
 * and compares them with versions supplied for an update. The constructor fills two new four-byte
 * buffers through GetVersion and records success in IsTouchVerGet; every comparison treats a
 * failed read as Newer. CompFirmBootVersion checks all buffer sizes, runs CompVersion on the
 * firmware pair and on the boot pair, and merges the two results. Newer means the update version
 * is higher than the current one; Older means it is lower. The string properties show selected
 * bytes as two-digit uppercase hex.
 */
using System;
using System.Linq;
using System.Management;

namespace TouchScreenFirmwareUpdateTool
{
    class TouchVersionManager
    {
        [System.Runtime.InteropServices.DllImport(@"Elan_ApCommand.dll")]
        public static extern int Elan_Get_FWCurVersion(byte[] version);
        [System.Runtime.InteropServices.DllImport(@"Elan_ApCommand.dll")]
        public static extern int Elan_Get_BootcodeVersion(byte[] version);

        /// <summary>
        /// Byte layout of a version buffer: index 2 is major, 1 minor, 0 sub, and index 3 is
        /// ignored by comparisons.
        /// </summary>
        public const int VER_SUB = 0; 
        public const int VER_MINOR = 1; 
        public const int VER_MAJOR = 2; 
        public const int VER_NOUSE = 3;
        public const int VER_BUF_SIZE = 4;
        /// <summary>
        /// Format string for byte.ToString: uppercase hex padded to at least two digits, so 10
        /// becomes "0A".
        /// </summary>
        public const string ZERO_PADDING = "X2";

        /// <summary>
        /// Recomputed from CurrentFirmVer on each read, so it reflects any later change to the
        /// array contents.
        /// </summary>
        public string CurrentFirmVerStr 
        {
            get
            {
                return GetFirmVerString(CurrentFirmVer);
            }
        }

        public byte[] CurrentFirmVer
        {
            get;
            private set;
        }

        public string CurrentBootVerStr
        {
            get
            {
                return GetBootVerString(CurrentBootVer);
            }
        }

        public byte[] CurrentBootVer
        {
            get;
            private set;
        }

        public string UpdateFirmVerStr
        {
            get
            {
                return GetFirmVerString(UpdateFirmVer);
            }
        }

        /// <summary>
        /// Public setters let callers replace the update versions after construction;
        /// CompFirmBootVersion reads whatever is set at call time.
        /// </summary>
        public byte[] UpdateFirmVer
        {
            get;
            set;
        }

        public string UpdateBootVerStr
        {
            get
            {
                return GetBootVerString(UpdateBootVer);
            }
        }

        public byte[] UpdateBootVer
        {
            get;
            set;
        }

        public bool IsTouchVerGet
        {
            get;
            private set;
        }
        
        public TouchVersionManager(byte[] updateFirmVer, byte[] updateBootVer)
        {
            UpdateFirmVer = updateFirmVer;
            UpdateBootVer = updateBootVer;

            CurrentFirmVer = new byte[TouchVersionManager.VER_BUF_SIZE];
            CurrentBootVer = new byte[TouchVersionManager.VER_BUF_SIZE];
            // GetVersion short-circuits, so a failed firmware read skips the boot read and leaves
            // CurrentBootVer as allocated; IsTouchVerGet is then false.
            IsTouchVerGet = GetVersion(CurrentFirmVer, CurrentBootVer);         
        }

        /// <summary>
        /// Compares major, then minor, then sub, and returns Newer when the update is higher.
        /// Example: current {3,2,1,0} and update {0,3,1,0} have equal major 1, but current minor 2
        /// is below 3, so the result is Newer.
        /// </summary>
        VerCheckResult CompVersion(byte[] currentVer, byte[] updateVer)
        {
            if (false == IsTouchVerGet)
            {
                // When the device read failed, the bytes are not compared at all.
                return VerCheckResult.Newer;
            }
            
            if ((currentVer.Length != TouchVersionManager.VER_BUF_SIZE)
                ||  (updateVer.Length != TouchVersionManager.VER_BUF_SIZE))
            {
                //set result default return "new"
                return VerCheckResult.Newer;
            }

            // All four bytes are compared here; a difference only in the unused byte gets past
            // this check and ends in Same below.
            if (Enumerable.SequenceEqual(currentVer, updateVer))
            {
                return VerCheckResult.Same;
            }

            if (currentVer[TouchVersionManager.VER_MAJOR] 
                > updateVer[TouchVersionManager.VER_MAJOR])
            {
                return VerCheckResult.Older;
            }

            if (currentVer[TouchVersionManager.VER_MAJOR] 
                < updateVer[TouchVersionManager.VER_MAJOR])
            {
                return VerCheckResult.Newer;
            }

            if (currentVer[TouchVersionManager.VER_MINOR] 
                > updateVer[TouchVersionManager.VER_MINOR])
            {
                return VerCheckResult.Older;
            }

            if (currentVer[TouchVersionManager.VER_MINOR] 
                < updateVer[TouchVersionManager.VER_MINOR])
            {
                return VerCheckResult.Newer;
            }

            // When major and minor match, a higher current sub gives Older, a lower one Newer.
            if (currentVer[TouchVersionManager.VER_SUB] 
                > updateVer[TouchVersionManager.VER_SUB])
            {
                return VerCheckResult.Older;
            }

            if (currentVer[TouchVersionManager.VER_SUB] 
                < updateVer[TouchVersionManager.VER_SUB])
            {
                return VerCheckResult.Newer;
            }

            return VerCheckResult.Same;
        }


        public  VerCheckResult CompFirmBootVersion()
        {
      
            if (false == IsTouchVerGet)
            {
                return VerCheckResult.Newer;//current touch init, get firmware version fail
            }
            
            if ((CurrentFirmVer.Length != TouchVersionManager.VER_BUF_SIZE)
                || (CurrentBootVer.Length != TouchVersionManager.VER_BUF_SIZE))
            {
                return VerCheckResult.Newer;//current version verify fail
            }

            if ((UpdateFirmVer.Length != TouchVersionManager.VER_BUF_SIZE)
                ||  (UpdateBootVer.Length != TouchVersionManager.VER_BUF_SIZE))
            {
                return VerCheckResult.Newer;// update file version verify fail, then we return newer
            }

            VerCheckResult firmCheckRst = CompVersion(CurrentFirmVer, UpdateFirmVer);
            VerCheckResult bootCheckRst = CompVersion(CurrentBootVer, UpdateBootVer);

            // Same needs both results to be Same, and any Newer wins over Older. Firmware Older
            // with boot Newer gives Newer; firmware Older with boot Same gives Older.
            if ((VerCheckResult.Same == firmCheckRst) && (VerCheckResult.Same == bootCheckRst))
            {
                return VerCheckResult.Same;
            }
            if ((VerCheckResult.Newer == firmCheckRst) || (VerCheckResult.Newer == bootCheckRst))
            {
                return VerCheckResult.Newer;
            }
            return VerCheckResult.Older;
        }
            
        /// <summary>
        /// Both native calls signal success with 0, and any other return counts as a failed read.
        /// </summary>
        private bool GetVersion(byte[] currentFirmVer, byte[] currentBootVer)
        {
            return (0 == Elan_Get_FWCurVersion(currentFirmVer)) && (0 == Elan_Get_BootcodeVersion(currentBootVer));
        }

        /// <summary>
        /// Only the sub byte appears in the firmware string, so sub 0x1A gives "1A"; major and
        /// minor are not shown.
        /// </summary>
        string GetFirmVerString(byte[] firmVersion)
        {
            return firmVersion[TouchVersionManager.VER_SUB].ToString(TouchVersionManager.ZERO_PADDING);
        }

        /// <summary>
        /// The boot string is minor followed by sub, each as two hex digits; minor 5 and sub 60
        /// give "053C".
        /// </summary>
        string GetBootVerString(byte[] bootVersion)
        {
            return bootVersion[TouchVersionManager.VER_MINOR].ToString(TouchVersionManager.ZERO_PADDING) 
                    + bootVersion[TouchVersionManager.VER_SUB].ToString(TouchVersionManager.ZERO_PADDING);
        }
    }
}
