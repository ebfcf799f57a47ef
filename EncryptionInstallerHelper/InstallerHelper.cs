using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Management;
using System.Security.Principal;

namespace IXVEVO.EVTEDEX.EUS.Encryption.Installation.EncryptionInstallerHelper
{
    /// <summary>
    /// The checks, look-ups and log that the wrapper calls. Facts about the PC come from WMI, the
    /// installed programs from the registry and the options from the wrapper's appSettings.
    /// </summary>
    public static class InstallerHelper
    {
        #region Declare

        private const string CimScope = @"root\cimv2";

        // Part of the DisplayName of the encryption client that this wrapper installs.
        private const string OwnProduct = "McAfee Endpoint Encryption";

        private static readonly object logLock = new object();
        private static string lastWMIErrorCode = string.Empty;

        #endregion Declare

        #region Log and settings

        /// <summary>
        /// Appends the line, time-stamped, to the wrapper's log file in the temp folder.
        /// </summary>
        public static void WriteLog(string message)
        {
            lock (logLock)
            {
                File.AppendAllText(Path.Combine(Path.GetTempPath(), "IXVEVO_EncryptionWrapper.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
        }

        /// <summary>
        /// The Debug setting: when true, unexpected errors are logged with their details.
        /// </summary>
        public static bool IsDebug
        {
            get { return string.Equals(ConfigurationManager.AppSettings["Debug"], "true", StringComparison.OrdinalIgnoreCase); }
        }

        #endregion Log and settings

        #region User

        public static bool IsAdministrator()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>
        /// Windows sets USERDNSDOMAIN only for a domain logon.
        /// </summary>
        public static bool IsDomainUser()
        {
            return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("USERDNSDOMAIN"));
        }

        public static string GetUserMail()
        {
            return GetUserProperty("DS_mail");
        }

        public static string GetEmployeeNO()
        {
            return GetUserProperty("DS_employeeID");
        }

        /// <summary>
        /// Reads the current user's Active Directory entry through WMI's LDAP provider.
        /// </summary>
        private static string GetUserProperty(string property)
        {
            foreach (object user in Query(@"root\directory\LDAP", "SELECT " + property + " FROM ds_user WHERE DS_sAMAccountName = '" + Environment.UserName + "'", property))
            {
                return Convert.ToString(user);
            }
            return string.Empty;
        }

        #endregion User

        #region PC checks

        public static void SetLastWMIErrorCode(string code)
        {
            lastWMIErrorCode = code;
        }

        /// <summary>
        /// True when an IP-enabled network adapter has the company DNS domain, or one below it.
        /// </summary>
        public static bool CheckHPNetWork()
        {
            string domain = ConfigurationManager.AppSettings["CompanyDNSDomain"];
            foreach (object adapter in Query(CimScope, "SELECT DNSDomain FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = True", "DNSDomain"))
            {
                string dnsDomain = Convert.ToString(adapter);
                if (string.Equals(dnsDomain, domain, StringComparison.OrdinalIgnoreCase) || dnsDomain.EndsWith("." + domain, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Major.minor of the Windows version, for example 6.1 for Windows 7.
        /// </summary>
        public static float GetOSVersion()
        {
            foreach (object os in Query(CimScope, "SELECT Version FROM Win32_OperatingSystem", "Version"))
            {
                string[] parts = Convert.ToString(os).Split('.');
                return float.Parse(parts[0] + "." + parts[1], System.Globalization.CultureInfo.InvariantCulture);
            }
            return 0f;
        }

        public static int GetOSBit()
        {
            foreach (object os in Query(CimScope, "SELECT OSArchitecture FROM Win32_OperatingSystem", "OSArchitecture"))
            {
                return Convert.ToString(os).Contains("64") ? 64 : 32;
            }
            return 32;
        }

        public static bool IsWindows7()
        {
            return GetOSVersion() == 6.1f;
        }

        public static bool IsDriverCCompressd()
        {
            foreach (object disk in Query(CimScope, "SELECT Compressed FROM Win32_LogicalDisk WHERE DeviceID = 'C:'", "Compressed"))
            {
                return Convert.ToBoolean(disk);
            }
            return false;
        }

        /// <summary>
        /// True when the BIOS maker is one of the SupportedBIOS setting (separated by ';').
        /// </summary>
        public static bool IsBIOSSupported()
        {
            List<string> makers = new List<string>(ConfigurationManager.AppSettings["SupportedBIOS"].Split(';'));
            foreach (object bios in Query(CimScope, "SELECT Manufacturer FROM Win32_BIOS", "Manufacturer"))
            {
                string manufacturer = Convert.ToString(bios).Trim();
                WriteLog("    BIOS manufacturer = " + manufacturer);
                if (makers.Exists(m => string.Equals(m.Trim(), manufacturer, StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when SMART predicts a failure of a disk.
        /// </summary>
        public static bool SmartDataPredictFailure(string drive)
        {
            foreach (object disk in Query(@"root\WMI", "SELECT PredictFailure FROM MSStorageDriver_FailurePredictStatus", "PredictFailure"))
            {
                if (Convert.ToBoolean(disk))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Deletes the restore points (shadow copies) of the drive's volume. Throws when it cannot.
        /// </summary>
        public static void ClearSystemRestorePoints(string drive)
        {
            List<object> volumes = Query(CimScope, "SELECT DeviceID FROM Win32_Volume WHERE DriveLetter = '" + drive.Substring(0, 2) + "'", "DeviceID");
            if (volumes.Count == 0)
            {
                throw new InvalidOperationException("No volume was found for drive " + drive);
            }
            string volume = Convert.ToString(volumes[0]).Replace(@"\", @"\\");
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(CimScope, "SELECT * FROM Win32_ShadowCopy WHERE VolumeName = '" + volume + "'"))
            {
                foreach (ManagementObject shadow in searcher.Get())
                {
                    WriteLog("    Deleting restore point " + shadow["ID"]);
                    shadow.Delete();
                }
            }
        }

        /// <summary>
        /// Reads the property of each instance that the query finds. A failed query is logged,
        /// keeps its error code and finds nothing.
        /// </summary>
        private static List<object> Query(string scope, string query, string property)
        {
            List<object> found = new List<object>();
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        found.Add(mo[property]);
                    }
                }
            }
            catch (Exception e)
            {
                SetLastWMIErrorCode("0x" + e.HResult.ToString("X8"));
                WriteLog("    !ERROR: WMI query failed (" + lastWMIErrorCode + "): " + query + " -- " + e.Message);
                found.Clear();
            }
            return found;
        }

        #endregion PC checks

        #region Installed programs

        /// <summary>
        /// Looks through the installed programs for the disk encryption products of the
        /// EncryptionProducts setting. "NONE" when there is none, the fixed name of this wrapper's
        /// own client when it is that one, else the DisplayName found.
        /// </summary>
        public static string CheckForOtherEncryptionSolution()
        {
            string[] products = ConfigurationManager.AppSettings["EncryptionProducts"].Split(';');
            RegistryView[] views = Environment.Is64BitOperatingSystem ? new RegistryView[] { RegistryView.Registry64, RegistryView.Registry32 } : new RegistryView[] { RegistryView.Default };
            foreach (RegistryView view in views)
            {
                using (RegistryKey uninstall = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view).OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
                {
                    if (uninstall == null)
                    {
                        continue;
                    }
                    foreach (string name in uninstall.GetSubKeyNames())
                    {
                        using (RegistryKey program = uninstall.OpenSubKey(name))
                        {
                            string displayName = Convert.ToString(program.GetValue("DisplayName"));
                            foreach (string product in products)
                            {
                                if (product.Trim().Length > 0 && displayName.IndexOf(product.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                                {
                                    return product.Trim() == OwnProduct ? "IXVEVO McAfee Endpoint Encryption." : displayName;
                                }
                            }
                        }
                    }
                }
            }
            return "NONE";
        }

        #endregion Installed programs

        #region Web service results

        /// <summary>
        /// The web service answers "Success" when it made the change.
        /// </summary>
        public static bool AnalyzeResult(string result)
        {
            return result == "Success";
        }

        /// <summary>
        /// An empty result means that no reply came: every attempt threw.
        /// </summary>
        public static bool AnalyzeConnectionResult(string result)
        {
            return !string.IsNullOrEmpty(result);
        }

        public static string GetResultDescription(string result)
        {
            return string.IsNullOrEmpty(result) ? "No reply came from the encryption web service." : result;
        }

        #endregion Web service results
    }
}
