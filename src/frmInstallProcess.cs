/*
 * Runs a staged installation of a disk-encryption client behind a progress form, and reports the
 * outcome through ReturnCode. Loading the form starts Start on a thread-pool thread. Start checks
 * the machine, then either registers the user and machine with the encryption web service or falls
 * back to web-portal configuration, runs the client setup through InstallMcAfeeClient, and writes
 * start-up and registry settings. Every exit path sets returncode first and then closes the form
 * through SetThisDialogResult. Progress and status changes from the worker thread go through
 * Invoke-marshalling helpers, and the demonstration and error forms call back into the password
 * delegate methods.
 */
using IXVEVO.EVTEDEX.EUS.Encryption.Installation.EncryptionInstallerHelper;
using Microsoft.Win32;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace IXVEVO.EVTEDEX.EUS.Encryption.Installation.Wrapper
{
    /// <summary>
    /// Progress form for the installation; ReturnCode is 0 on success or on an existing install, a
    /// 100–112 code for a failed check or error, 1100 when the success dialog is cancelled, or
    /// 161/162 passed through from the demonstration form.
    /// </summary>
    public class frmInstallProcess : EncryptionUILibrary.frmParent
    {
        #region Declare

        /// <summary>
        /// Web-service proxy that Start uses for the user, machine and group calls; the constructor
        /// creates it once, and Start sets its header and credentials before the first call.
        /// </summary>
        private McAfee.McAfeeService mcservice;

        /// <summary>
        /// Lower-cased mail address of the logged-on domain user, used as the service user name and
        /// compared for machine ownership.
        /// </summary>
        private string usermail;
        /// <summary>
        /// Employee number; its last two characters are appended to the configured UserGroup and
        /// MachineGroup names.
        /// </summary>
        private string empid;
        /// <summary>
        /// True when configuration must finish through the web portal; it selects the finish dialog
        /// and is written to two registry values at the end of Start.
        /// </summary>
        private bool usewebportal;
        private string status;
        private int progress;

        /// <summary>
        /// Exit code exposed by ReturnCode; each return from Start sets it before closing the form.
        /// </summary>
        private int returncode;

        private System.Text.StringBuilder sbMsg;

        private System.ComponentModel.IContainer components = null;
        private ProgressBar pbInstallation;
        private Label lblStatus;
        private Label lblMessage;
        private GroupBox gbMessage;
        private Label label18;
        private Label label10;
        private Label label13;
        private PictureBox pictureBox1;

        /// <summary>
        /// Delegate types used to re-invoke the setters on the UI thread; CallFunction also lets
        /// the Load handler run Start asynchronously.
        /// </summary>
        private delegate void CallFunction();
        private delegate void SetBoolValue(bool value);
        private delegate void SetDialogResult(DialogResult dr);
        private delegate void SetIntValue(int value);
        private delegate void SetStringValue(string value);

        #endregion Declare

        #region Construct New

        /// <summary>
        /// InitializeComponent must run first, because the Load handler and the setters use the
        /// controls it creates.
        /// </summary>
        public frmInstallProcess()
        {
            InitializeComponent();

            // One proxy instance is shared by every service call that Start makes; the static
            // delegate methods get their own proxies.
            mcservice = ServiceProxy.GetService();
        }

        #endregion Construct New

        #region methods

        /// <summary>
        /// Runs Start off the UI thread, so the form can still paint while Start sleeps, runs setup
        /// and waits on the service.
        /// </summary>
        private void frmInstallProcess_Load(object sender, EventArgs e)
        {
            CallFunction func = new CallFunction(Start);

            // Delegate BeginInvoke queues Start on the thread pool with no callback; Start catches
            // its own exceptions and reports them as code 111.
            func.BeginInvoke(null, null);
        }

        /// <summary>
        /// Setting DialogResult on a form shown with ShowDialog closes it, so this is how every
        /// path in Start ends the form; when called from the worker thread it re-calls itself on
        /// the UI thread through Invoke.
        /// </summary>
        private void SetThisDialogResult(DialogResult dr)
        {
            if (InvokeRequired)
            {
                SetDialogResult method = SetThisDialogResult;
                Invoke(method, new object[] { dr });
            }
            else
            {
                this.DialogResult = dr;
            }
        }

        /// <summary>
        /// Marshals to the UI thread like the other setters; Start passes values 10 to 100 in steps
        /// of ten, and a value above Maximum would throw.
        /// </summary>
        private void SetProgressValue(int progress)
        {
            if (pbInstallation.InvokeRequired)
            {
                SetIntValue method = SetProgressValue;
                pbInstallation.Invoke(method, new object[] { progress });
            }
            else
            {
                // Resets the designer's Maximum of 170 to 100, so the stage values read as
                // percentages, e.g. 40 fills 40 % of the bar.
                pbInstallation.Maximum = 100;
                pbInstallation.Value = progress;
            }
        }

        /// <summary>
        /// Shows the current step text in the large message label; it is safe to call from the
        /// worker thread because it marshals through lblMessage.Invoke.
        /// </summary>
        private void SetInstallationSatus(string status)
        {
            if (lblMessage.InvokeRequired)
            {
                SetStringValue method = SetInstallationSatus;
                lblMessage.Invoke(method, new object[] { status });
            }
            else
            {
                lblMessage.Text = status;
            }
        }

        /// <summary>
        /// Shows or hides the group box that warns about the restarts after installation;
        /// InstallMcAfeeClient turns it on before running setup.
        /// </summary>
        private void SetIconVisible(bool visible)
        {
            if (gbMessage.InvokeRequired)
            {
                SetBoolValue method = SetIconVisible;
                gbMessage.Invoke(method, new object[] { visible });
            }
            else
            {
                gbMessage.Visible = visible;
            }
        }

        /// <summary>
        /// Read by the caller after the form closes; it stays 0 until Start assigns a code.
        /// </summary>
        public int ReturnCode
        {
            get { return returncode; }
        }

        #endregion methods

        /// <summary>
        /// Runs the whole install on the worker thread in a fixed order: admin check, network
        /// check, OS, compression, BIOS, other encryption products, SMART health, then the
        /// no-network, domain-user or local-user branch, the finish dialog and registry writes.
        /// Each failed check shows a modal error, sets its own code and returns. Any exception that
        /// nothing else catches reaches the outer catch and gives code 111.
        /// </summary>
        private void Start()
        {
            #region Initial

            try
            {
                // MaxRetryTimes is read before anything else; if it is missing or not an integer,
                // int.Parse throws and the outer catch ends the install with code 111. The value
                // is the number of retries, so 2 allows three attempts of each retried service
                // call.
                int maxRetryTimes = int.Parse(System.Configuration.ConfigurationManager.AppSettings["MaxRetryTimes"]);
                InstallerHelper.WriteLog("<--- Starting the IXVEVO Encryption Wrapper --->");
                InstallerHelper.WriteLog("Wrapper version = " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

                // Ends the install with code 100 when the process lacks administrator rights,
                // before any other check runs.
                if (!InstallerHelper.IsAdministrator())//Not administrator right account
                {
                    using (EncryptionUILibrary.ErrorMessage.frmErrorNotAdmin not_admin = new EncryptionUILibrary.ErrorMessage.frmErrorNotAdmin())
                    {
                        not_admin.ShowDialog();
                        InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                        this.returncode = 100;
                        SetThisDialogResult(DialogResult.OK);
                        return;
                    }
                }

                InstallerHelper.SetLastWMIErrorCode("");
                InstallerHelper.WriteLog("  Check for a connection to IXVEVO's network...");

                // When this check fails, the local checks below still run, and the install then
                // takes the no-network branch further down.
                if (!InstallerHelper.CheckHPNetWork())
                {
                    this.usewebportal = true;
                }
                InstallerHelper.WriteLog("    Found a connection to IXVEVO.");

                InstallerHelper.WriteLog("    OS Version = " + InstallerHelper.GetOSVersion().ToString("F1"));

                InstallerHelper.WriteLog("    OS Bit Version = " + InstallerHelper.GetOSBit().ToString());

                // OS versions below 6.0 (earlier than Vista) running 64-bit end the install with
                // code 101.
                if ((InstallerHelper.GetOSVersion() < 6f) && (InstallerHelper.GetOSBit() == 64))
                {
                    InstallerHelper.WriteLog("    !ERROR: 64 bit XP OS detected.");
                    using (EncryptionUILibrary.ErrorMessage.frmErrorNotSupport64XP error64XP = new EncryptionUILibrary.ErrorMessage.frmErrorNotSupport64XP())
                    {
                        error64XP.ShowDialog();
                        InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                        this.returncode = 101;
                        SetThisDialogResult(System.Windows.Forms.DialogResult.OK);
                        return;
                    }
                }

                SetInstallationSatus("Check for compression on drive c: ...");
                InstallerHelper.WriteLog("  Checking for compression on drive c:");
                // A compressed system drive ends the install with code 102; progress advances only
                // after this check passes.
                if (InstallerHelper.IsDriverCCompressd())
                {
                    InstallerHelper.WriteLog("  !ERROR: Drive c:\\ is compressed");
                    using (EncryptionUILibrary.ErrorMessage.frmErrorCompressedHardDrive frmc = new EncryptionUILibrary.ErrorMessage.frmErrorCompressedHardDrive())
                    {
                        frmc.ShowDialog();
                        InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                        this.returncode = 102;
                        SetThisDialogResult(DialogResult.OK);
                        return;
                    }
                }

                SetProgressValue(10);
                // Each passed stage pauses the worker thread for two seconds, so the checks add
                // about ten seconds before the branch below.
                System.Threading.Thread.Sleep(2000);

                SetInstallationSatus("Check for supported BIOS...");
                InstallerHelper.WriteLog("  Checking for a supported BIOS");
                // An unsupported BIOS ends the install with code 103.
                if (!InstallerHelper.IsBIOSSupported())
                {
                    InstallerHelper.WriteLog("  !ERROR - BIOS is not supported");
                    using (EncryptionUILibrary.ErrorMessage.frmNotSupportedBIOS frmb = new EncryptionUILibrary.ErrorMessage.frmNotSupportedBIOS())
                    {
                        frmb.ShowDialog();
                        InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                        this.returncode = 103;
                        SetThisDialogResult(DialogResult.OK);
                        return;
                    }
                }

                SetProgressValue(20);
                System.Threading.Thread.Sleep(2000);

                SetInstallationSatus("Check for other disk encryption solutions...");
                InstallerHelper.WriteLog("  Checking for other disk encryption solutions");
                // The helper returns "NONE" when nothing is found and otherwise a product
                // description, which is logged and compared below.
                String otherFDEApps = InstallerHelper.CheckForOtherEncryptionSolution();
                InstallerHelper.WriteLog("    GetOtherFDEApps = " + otherFDEApps);
                // Any value other than the "NONE" sentinel stops the install; only the exact
                // description of the same encryption client exits with code 0 instead of 104.
                if (otherFDEApps != "NONE")
                {
                    // An existing installation of the same client counts as success: code 0 is
                    // returned without running setup or writing the registry.
                    if (otherFDEApps == "IXVEVO McAfee Endpoint Encryption.")
                    {
                        InstallerHelper.WriteLog("  Existing IXVEVO McAfee installation detected.  The process will exit.");
                        InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                        this.returncode = 0;
                        SetThisDialogResult(DialogResult.OK);
                        return;
                    }
                    else
                    {
                        using (EncryptionUILibrary.ErrorMessage.frmErrorOtherEncryptionSolution frmo = new EncryptionUILibrary.ErrorMessage.frmErrorOtherEncryptionSolution())
                        {
                            frmo.OtherSolution = otherFDEApps;
                            frmo.ShowDialog();
                            InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                            this.returncode = 104;
                            SetThisDialogResult(DialogResult.OK);
                            return;
                        }
                    }
                }
                InstallerHelper.WriteLog("  No other disk encryption solution was detected");

                SetProgressValue(30);
                System.Threading.Thread.Sleep(2000);

                SetInstallationSatus("Check hard drive statistics...");
                //Checking to see whether the drive(s) are at risk of failure
                InstallerHelper.WriteLog("  Checking hard drive statistics");
                // Only fixed drives are checked, and the first one with a predicted failure ends
                // the install with code 105.
                foreach (System.IO.DriveInfo device in System.IO.DriveInfo.GetDrives())
                {
                    if (device.DriveType == System.IO.DriveType.Fixed)
                    {
                        // Takes the drive letter alone, e.g. a Name of "C:\" gives "C", which is
                        // passed to the SMART query and shown in the error form.
                        string driveL = device.Name.Substring(0, 1);
                        InstallerHelper.WriteLog("    Checking SMART failure prediction for drive " + driveL);
                        // A predicted failure on any fixed drive stops the install, not only on
                        // the system drive.
                        if (InstallerHelper.SmartDataPredictFailure(driveL))
                        {
                            InstallerHelper.WriteLog("!ERROR - SMART failure predicted");
                            using (EncryptionUILibrary.ErrorMessage.frmErrorRiskDisk frmr = new EncryptionUILibrary.ErrorMessage.frmErrorRiskDisk())
                            {
                                frmr.RiskDriveLetter = driveL;
                                DialogResult result = frmr.ShowDialog();
                                // Cancel on the risk dialog opens the configured SmartFailure page
                                // in iexplore.exe; a failure to launch is ignored, and the exit
                                // code is 105 either way.
                                if (result == DialogResult.Cancel)
                                {
                                    try
                                    {
                                        Process.Start("iexplore.exe", ConfigurationManager.AppSettings["SmartFailure"]);
                                    }
                                    catch
                                    {
                                    }
                                }
                                InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                                this.returncode = 105;
                                SetThisDialogResult(DialogResult.OK);
                                return;
                            }
                        }
                    }
                }
                SetProgressValue(40);
                System.Threading.Thread.Sleep(2000);

                #endregion Initial

                #region No Network

                // No-network branch: installs the client, shows the portal finish form with the
                // machine name, creates the desktop shortcut, registers the health check, writes
                // both UseWebPortal values as true and returns code 0. It never reaches the
                // domain-user code below.
                if (this.usewebportal)
                {
                    // When the client setup is missing, InstallMcAfeeClient has already set code
                    // 112 and closed the form, so Start only has to return.
                    if (!InstallMcAfeeClient())
                    {
                        return;
                    }

                    // The form is modal, so the shortcut and registry steps wait until the user
                    // closes it.
                    using (EncryptionUILibrary.Processes.frmInstallFinishWithPortalNoNetwork frmnonet = new EncryptionUILibrary.Processes.frmInstallFinishWithPortalNoNetwork())
                    {
                        frmnonet.MachineName = Environment.MachineName;
                        frmnonet.ShowDialog();
                    }
                    try
                    {
                        // Creates a desktop .url shortcut to the KM_EncryptionStepByStep setting
                        // through the Windows Script Host COM object; any failure is only logged
                        // and does not change the return code.
                        IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShellClass();
                        IWshRuntimeLibrary.IWshURLShortcut urlcut = (IWshRuntimeLibrary.IWshURLShortcut)shell.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + @"\Configure Encryption.url");
                        urlcut.TargetPath = ConfigurationManager.AppSettings["KM_EncryptionStepByStep"];
                        urlcut.Save();
                    }
                    catch (System.Exception e)
                    {
                        InstallerHelper.WriteLog("  Creat short cut error:" + e.Message);
                    }

                    // The health check is registered only when HealthCheck.exe sits beside this
                    // program; otherwise the Run value is skipped silently, apart from the path
                    // log.
                    string healthCheckExe = Application.StartupPath + @"\HealthCheck.exe";
                    InstallerHelper.WriteLog("  healthcheck path is:" + healthCheckExe);
                    if (File.Exists(healthCheckExe))
                    {
                        InstallerHelper.WriteLog("  Configuring the healthcheck script");
                        // On a 64-bit OS the Run value goes under Wow6432Node, the 32-bit registry
                        // view; Registry.SetValue creates the key if it is missing, and the path
                        // is quoted so spaces in the start-up folder survive.
                        if (InstallerHelper.GetOSBit() == 64)
                        {
                            InstallerHelper.WriteLog("    Writing trigger to use HKLM wow6432node");
                            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Run\", "eepc_healthcheck", "\"" + healthCheckExe + "\"");
                        }
                        else
                        {
                            InstallerHelper.WriteLog("    Writing trigger to use regular HKLM run registry path");
                            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Run\", "eepc_healthcheck", "\"" + healthCheckExe + "\"");
                        }
                    }
                    // A bool passed to Registry.SetValue is stored as the string True or False;
                    // here it is always True.
                    Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\MellaDor\EEPC\", "UseWebPortal", usewebportal);
                    Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\MellaDor\ClientInventory\SmartClient\", "UseWebPortal", usewebportal);

                    InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                    this.returncode = 0;
                    SetThisDialogResult(DialogResult.OK);
                    return;
                }

                #endregion No Network

                #region Domain User

                // Domain users go through service registration; any other account falls to the
                // local-user branch, which forces portal mode.
                if (InstallerHelper.IsDomainUser())
                {
                    usewebportal = false;

                    // Lower-cased once here; later ownership checks compare it with the service's
                    // answer by exact string equality, so case matters.
                    usermail = InstallerHelper.GetUserMail().ToLower();

                    // The service calls after this point carry the user's mail in the security
                    // header and the process's default network credentials; they must be set
                    // before IsUserExist is called.
                    mcservice.SecurityHeaderValue = new McAfee.SecurityHeader();
                    mcservice.SecurityHeaderValue.HPMailAddress = usermail;
                    mcservice.Credentials = System.Net.CredentialCache.DefaultCredentials;
                    mcservice.ClientCertificates.Add(new X509Certificate());
                    InstallerHelper.WriteLog("  Attempting to look up the employeeID for " + usermail);
                    // empid must have at least two characters, or the Substring calls that build
                    // the group names throw.
                    empid = InstallerHelper.GetEmployeeNO();

                    InstallerHelper.WriteLog("  Checking whether " + usermail + " already exists.");

                    SetInstallationSatus("Check user account...");

                    try
                    {
                        // Any exception thrown inside this try, including one from IsUserExist or
                        // from building userGroup, is caught below and switches to portal mode
                        // instead of ending the install.
                        if (mcservice.IsUserExist(usermail))
                        {
                            InstallerHelper.WriteLog("  User already exists so will not be created.");
                            //If user exists, check whether the default password is 12345.Trying to change user's password to 12345 with 12345 against the web service to set a new password.
                            int retries = 0;
                            string result = string.Empty;

                            // Retry pattern used throughout Start: the call is attempted until it
                            // succeeds or has failed maxRetryTimes + 1 times; after the last
                            // failure result stays an empty string and the loop exits. With
                            // MaxRetryTimes 2, three exceptions leave result empty.
                            while (true)
                            {
                                try
                                {
                                    InstallerHelper.WriteLog("  Checking the default password...");
                                    // Changing the fixed default password to itself is used as a
                                    // probe: the service's reply tells whether the account still
                                    // has the default password.
                                    result = mcservice.ChangePassword(usermail, "12345", "12345");//If web service don't has any expection it will run this line code.otherwise it will go to catch.
                                    //break if normal, instead of continue.
                                    break;
                                }
                                catch (System.Exception ex)
                                {
                                    // The logged retry number is retries + 1, so the first retry
                                    // is logged as 2, counting the failed first try.
                                    if (retries < maxRetryTimes)
                                    {
                                        retries++;
                                        InstallerHelper.WriteLog("  !ERROR: " + ex.Message);
                                        InstallerHelper.WriteLog("  Retry : " + (retries + 1).ToString() + " times.");
                                    }
                                    else
                                    {
                                        InstallerHelper.WriteLog("  !ERROR: " + ex.Message);
                                        break;
                                    }
                                }
                            }

                            // Only a reply containing this text starts the reset; an empty result
                            // from an exhausted retry loop skips it and the install continues as
                            // though the password had already been changed.
                            if (result.Contains("The password is too small"))
                            {
                                InstallerHelper.WriteLog("  The user's password is the default value.");
                                InstallerHelper.WriteLog("  Ask user to type a new password to reset the password.");

                                // Cancelling the password form ends the install with code 107,
                                // as for a new user.
                                EncryptionUILibrary.Processes.frmSetPassword setpsd = new EncryptionUILibrary.Processes.frmSetPassword();
                                if (setpsd.ShowDialog() != DialogResult.OK)
                                {
                                    InstallerHelper.WriteLog("  User canceled inputing a password.");
                                    InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                                    this.returncode = 107;
                                    SetThisDialogResult(DialogResult.OK);
                                    return;
                                }

                                // The password typed by the user replaces the default; it is sent
                                // only through the ChangePassword call below.
                                string userpwd = setpsd.UserPassword;
                                int changeRetries = 0;
                                // Same bounded retry as above; if every attempt throws, result is
                                // empty and the AnalyzeResult check below decides between
                                // continuing and code 106.
                                while (true)
                                {
                                    try
                                    {
                                        InstallerHelper.WriteLog("  Start Changing password");
                                        result = mcservice.ChangePassword(usermail, "12345", userpwd);//If web service don't has any expection it will run this line code.otherwise it will go to catch.
                                        InstallerHelper.WriteLog("  End Changing password");
                                        //break if normal, instead of continue.
                                        break;
                                    }
                                    catch (System.Exception ex)
                                    {
                                        if (changeRetries < maxRetryTimes)
                                        {
                                            changeRetries++;
                                            InstallerHelper.WriteLog("  !ERROR: " + ex.Message);
                                            InstallerHelper.WriteLog("  Retry : " + (changeRetries + 1).ToString() + " times.");
                                        }
                                        else
                                        {
                                            InstallerHelper.WriteLog("  !ERROR: " + ex.Message);
                                            break;
                                        }
                                    }
                                }

                                // A rejected reset ends the install with code 106, without running
                                // setup.
                                if (InstallerHelper.AnalyzeResult(result))
                                {
                                    InstallerHelper.WriteLog("  Reset password successfully.");
                                }
                                else
                                {
                                    InstallerHelper.WriteLog("  Fail to reset password -- " + InstallerHelper.GetResultDescription(result));
                                    InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                                    this.returncode = 106;
                                    SetThisDialogResult(DialogResult.OK);
                                    return;
                                }
                            }
                        }
                        else //The condition of the user does not exist
                        {
                            InstallerHelper.WriteLog("  Ask user to type a new password to creat a new user.");
                            // New-user path: the user is asked for a password first, and a cancel
                            // ends the install with code 107.
                            EncryptionUILibrary.Processes.frmSetPassword setpsd = new EncryptionUILibrary.Processes.frmSetPassword();
                            DialogResult resultset = setpsd.ShowDialog();
                            // The password is read before the result is checked; it is only used
                            // when the dialog returns OK.
                            string userpwd = setpsd.UserPassword;
                            if (resultset == DialogResult.OK)
                            {
                                SetInstallationSatus("Create user account...");

                                InstallerHelper.WriteLog("  User does not exist");
                                InstallerHelper.WriteLog("  Creating a McAfee User object.");

                                // Group name is the configured UserGroup followed by the last two
                                // characters of empid, e.g. "Group" with "123456" gives "Group56".
                                string userGroup = ConfigurationManager.AppSettings["UserGroup"] + empid.Substring(empid.Length - 2);
                                int retries = 0;
                                string result = string.Empty;
                                // Same bounded retry; the CreateUser reply is logged and then
                                // checked twice below.
                                while (true)
                                {
                                    try
                                    {
                                        InstallerHelper.WriteLog("  Start creating user");
                                        result = mcservice.CreateUser(usermail, userpwd, userGroup);//If web service don't has any expection it will run this line code.otherwise it will go to catch.
                                        InstallerHelper.WriteLog("  End creating user");
                                        //break if normal, instead of continue.
                                        break;
                                    }
                                    catch (System.Exception ex)
                                    {
                                        if (retries < maxRetryTimes)
                                        {
                                            retries++;
                                            InstallerHelper.WriteLog("  !ERROR: " + ex.Message);
                                            InstallerHelper.WriteLog("  Retry : " + (retries + 1).ToString() + " times.");
                                        }
                                        else
                                        {
                                            InstallerHelper.WriteLog("  !ERROR: " + ex.Message);
                                            break;
                                        }
                                    }
                                }
                                InstallerHelper.WriteLog("  Create User returned: " + result);
                                //If not normal, means has expection
                                if (!InstallerHelper.AnalyzeConnectionResult(result))
                                {
                                    InstallerHelper.WriteLog("  !ERROR: The installation process was unable to contact the encryption server.");
                                    InstallerHelper.WriteLog("  The web portal will be required to complete configuration.");
                                    this.usewebportal = true;
                                }
                                else if (!InstallerHelper.AnalyzeResult(result))
                                {
                                    InstallerHelper.WriteLog("  !ERROR: Creating McAfee User returned error " + InstallerHelper.GetResultDescription(result));
                                    InstallerHelper.WriteLog("  The web portal will be required to complete configuration.");
                                    this.usewebportal = true;
                                }
                            }
                            else
                            {
                                InstallerHelper.WriteLog("  User canceled inputing a password.");
                                InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                                this.returncode = 107;
                                SetThisDialogResult(DialogResult.OK);
                                return;
                            }
                        }
                    }
                    catch (System.Exception exc)
                    {
                        InstallerHelper.WriteLog("  !ERROR: Maybe no response from the McAfee Web Service, the error message is: " + exc.Message);
                        InstallerHelper.WriteLog("  The web portal will be required to complete configuration.");
                        this.usewebportal = true;
                    }

                    #region Normal Network process

                    SetProgressValue(50);
                    System.Threading.Thread.Sleep(2000);

                    // When portal mode was chosen in the user steps, the machine steps are skipped
                    // and the client is installed directly.
                    if (usewebportal)
                    {
                        if (!InstallMcAfeeClient())
                        {
                            return;
                        }
                    }
                    else
                    {
                        bool promptAgain = true;
                        // Loops until the user confirms the account and finishes the
                        // demonstration, or until a path returns. A cancel on the demonstration
                        // with a code other than 161 or 162 shows the account prompt again.
                        while (promptAgain)
                        {
                            SetInstallationSatus("Verify password...");
                            // The prompt shows the user's mail; any result other than OK ends the
                            // install with code 110.
                            EncryptionUILibrary.Processes.frmAccountPrompt frmprompt = new EncryptionUILibrary.Processes.frmAccountPrompt();
                            frmprompt.UserMail = usermail;
                            DialogResult promptResult = frmprompt.ShowDialog();
                            if (promptResult == DialogResult.OK)
                            {
                                InstallerHelper.WriteLog("  Demonstration screen start.");
                                EncryptionUILibrary.Processes.frmDemonstration frmdemo = new EncryptionUILibrary.Processes.frmDemonstration();
                                frmdemo.UserMail = usermail;
                                // The demonstration form calls back into this form to change the
                                // password and to show the password and user error forms.
                                frmdemo.changepwd = new EncryptionUILibrary.Processes.ChangePasswordInvoke(ChangePassword);
                                frmdemo.ShowPWDError = new EncryptionUILibrary.Processes.ShowPasswordErrorWindow(ShowPasswordErrorOnDemostration);
                                frmdemo.ShowUserError = new EncryptionUILibrary.Processes.ShowUserErrorWindow(ShowUserErrorOnDemostration);
                                DialogResult demoResult = frmdemo.ShowDialog();
                                // OK clears promptAgain, so the loop ends after this pass even
                                // when a step below leaves it early with break.
                                if (demoResult == DialogResult.OK)
                                {
                                    promptAgain = false;
                                    SetProgressValue(60);
                                    EncryptionUILibrary.ErrorMessage.frmSuccessFinishEnterCredentialInWrapper frmsuccess = new EncryptionUILibrary.ErrorMessage.frmSuccessFinishEnterCredentialInWrapper();
                                    DialogResult successResult = frmsuccess.ShowDialog();
                                    // OK runs the machine registration steps; Cancel ends with
                                    // code 1100; any other result ends the loop and goes on to the
                                    // client install.
                                    if (successResult == DialogResult.OK)
                                    {
                                        InstallerHelper.IsWindows7();
                                        bool machineReady = false;
                                        bool userAssigned = false;

                                        SetInstallationSatus("Check machine account...");
                                        InstallerHelper.WriteLog("  Checking whether " + Environment.MachineName + " already exists.");
                                        // This existence check and the owner, activity,
                                        // assignment, group and move calls below have no retry; an
                                        // exception from any of them reaches the outer catch and
                                        // ends the install with code 111.
                                        if (!mcservice.MachineExistSInDB(Environment.MachineName))
                                        {
                                            SetInstallationSatus("Create machine account...");
                                            InstallerHelper.WriteLog("  Machine does not exist");
                                            InstallerHelper.WriteLog("  Creating a McAfee Machine object.");
                                            int createRetries = 0;
                                            string createResult = string.Empty;
                                            while (true)
                                            {
                                                try
                                                {
                                                    InstallerHelper.WriteLog("  Start creating machine");
                                                    createResult = mcservice.CreateMachine(Environment.MachineName);
                                                    InstallerHelper.WriteLog("  End creating machine");
                                                    break;
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    if (createRetries < maxRetryTimes)
                                                    {
                                                        createRetries++;
                                                        InstallerHelper.WriteLog("  !ERROR: " + ex.Message);
                                                        InstallerHelper.WriteLog("  Retry : " + (createRetries + 1).ToString() + " times.");
                                                    }
                                                    else
                                                    {
                                                        InstallerHelper.WriteLog("  !ERROR: " + ex.Message);
                                                        break;
                                                    }
                                                }
                                            }
                                            // If every CreateMachine attempt threw, createResult
                                            // is empty and is still passed to AnalyzeResult.
                                            if (!InstallerHelper.AnalyzeResult(createResult))
                                            {
                                                InstallerHelper.WriteLog("  !ERROR: Creating McAfee Machine returned error " + InstallerHelper.GetResultDescription(createResult));
                                                InstallerHelper.WriteLog("  The web portal will be required to complete configuration.");
                                                this.usewebportal = true;
                                                // This break, like each break below in this block,
                                                // leaves the prompt loop, not a retry loop; the
                                                // remaining machine steps are skipped and the client
                                                // install after the loop still runs.
                                                break;
                                            }
                                            machineReady = true;
                                        }
                                        else
                                        {
                                            InstallerHelper.WriteLog("  Machine already exists so will not be created.");
                                            InstallerHelper.WriteLog("  Checking if the machine is owned by " + usermail);
                                            // Owner is the service's answer for this machine name;
                                            // null switches to portal mode.
                                            string owner = mcservice.GetMachineOwner(Environment.MachineName);
                                            InstallerHelper.WriteLog("  GetMachineOwner returned: " + owner);
                                            // A null owner cannot be checked, so configuration is
                                            // left to the web portal.
                                            if (owner == null)
                                            {
                                                InstallerHelper.WriteLog("  The web portal will be required to complete configuration.");
                                                this.usewebportal = true;
                                                break;
                                            }
                                            // A machine owned by a different address ends the
                                            // install with code 108; the comparison is
                                            // case-sensitive against the lower-cased usermail.
                                            if (owner != usermail)
                                            {
                                                InstallerHelper.WriteLog("  The machine is not owned by the user.");
                                                using (EncryptionUILibrary.ErrorMessage.frmErrorPCAlreadyOwnedByOther frmowned = new EncryptionUILibrary.ErrorMessage.frmErrorPCAlreadyOwnedByOther())
                                                {
                                                    frmowned.ShowDialog();
                                                    InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                                                    this.returncode = 108;
                                                    SetThisDialogResult(DialogResult.OK);
                                                    return;
                                                }
                                            }

                                            // An active machine record under this name asks the
                                            // user whether this machine was reimaged; an inactive
                                            // record is treated as ready.
                                            if (mcservice.MachineIsCurrentlyActive(Environment.MachineName))
                                            {
                                                InstallerHelper.WriteLog("    Machine is active.  Asking the user if they have recently reimaged.");
                                                using (EncryptionUILibrary.ErrorMessage.frmWarnningSameEncryptionPCName frmsame = new EncryptionUILibrary.ErrorMessage.frmWarnningSameEncryptionPCName())
                                                {
                                                    DialogResult answer = frmsame.ShowDialog();
                                                    // Yes reprovisions the record; No ends the install
                                                    // with code 109. Any other answer, or a successful
                                                    // reprovision, leaves machineReady false, so the
                                                    // assignment and move steps below are skipped.
                                                    if (answer == DialogResult.Yes)
                                                    {
                                                        MessageBox.Show("The installation process will continue and use the same name.", "Installation will continue", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                                        InstallerHelper.WriteLog("  User answered Yes.");
                                                        InstallerHelper.WriteLog("  Reprovisioning the machine object for " + Environment.MachineName);
                                                        int reprovisionRetries = 0;
                                                        string reprovisionResult = string.Empty;
                                                        while (true)
                                                        {
                                                            try
                                                            {
                                                                InstallerHelper.WriteLog("  Start Reprovisioning the machine");
                                                                // Same bounded retry; an empty or rejected result
                                                                // switches to portal mode and leaves the prompt
                                                                // loop.
                                                                reprovisionResult = mcservice.ReprovisionMachine(Environment.MachineName);
                                                                InstallerHelper.WriteLog("  End Reprovisioning the machine");
                                                                break;
                                                            }
                                                            catch (System.Exception ex)
                                                            {
                                                                if (reprovisionRetries < maxRetryTimes)
                                                                {
                                                                    reprovisionRetries++;
                                                                    InstallerHelper.WriteLog("  !ERROR: " + ex.Message);
                                                                    InstallerHelper.WriteLog("  Retry : " + (reprovisionRetries + 1).ToString() + " times.");
                                                                }
                                                                else
                                                                {
                                                                    InstallerHelper.WriteLog("  !ERROR: " + ex.Message);
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        if (!InstallerHelper.AnalyzeResult(reprovisionResult))
                                                        {
                                                            this.usewebportal = true;
                                                            break;
                                                        }
                                                    }
                                                    else if (answer == DialogResult.No)
                                                    {
                                                        InstallerHelper.WriteLog("  User answered No.");
                                                        using (EncryptionUILibrary.ErrorMessage.frmEorrorPCNameNeedToBeUnique frmunique = new EncryptionUILibrary.ErrorMessage.frmEorrorPCNameNeedToBeUnique())
                                                        {
                                                            frmunique.ShowDialog();
                                                            InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                                                            this.returncode = 109;
                                                            SetThisDialogResult(DialogResult.OK);
                                                            return;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                InstallerHelper.WriteLog("    Machine is not active.");
                                                machineReady = true;
                                            }
                                        }

                                        SetProgressValue(70);
                                        System.Threading.Thread.Sleep(2000);

                                        // User assignment runs only for a newly created machine or
                                        // an inactive existing one.
                                        if (machineReady)
                                        {
                                            SetInstallationSatus("Assign user to machine...");
                                            InstallerHelper.WriteLog("  Checking if the user is already assigned to the machine.");
                                            // An existing assignment is accepted as is; otherwise
                                            // SetUser is retried like the other calls.
                                            if (mcservice.IsUserAssigned(usermail, Environment.MachineName))
                                            {
                                                InstallerHelper.WriteLog("  User is already assigned.");
                                                userAssigned = true;
                                            }
                                            else
                                            {
                                                InstallerHelper.WriteLog("  Assigning " + usermail + " to " + Environment.MachineName);
                                                int assignRetries = 0;
                                                string assignResult = string.Empty;
                                                while (true)
                                                {
                                                    try
                                                    {
                                                        InstallerHelper.WriteLog("  Start setting user");
                                                        assignResult = mcservice.SetUser(Environment.MachineName, usermail);
                                                        InstallerHelper.WriteLog("  End setting user");
                                                        break;
                                                    }
                                                    catch (System.Exception ex)
                                                    {
                                                        if (assignRetries < maxRetryTimes)
                                                        {
                                                            assignRetries++;
                                                            InstallerHelper.WriteLog("  !ERROR: " + ex.Message);
                                                            InstallerHelper.WriteLog("  Retry : " + (assignRetries + 1).ToString() + " times.");
                                                        }
                                                        else
                                                        {
                                                            InstallerHelper.WriteLog("  !ERROR: " + ex.Message);
                                                            break;
                                                        }
                                                    }
                                                }
                                                // A rejected assignment switches to portal mode and
                                                // leaves the prompt loop, which skips the move and
                                                // policy steps.
                                                if (InstallerHelper.AnalyzeResult(assignResult))
                                                {
                                                    userAssigned = true;
                                                }
                                                else
                                                {
                                                    InstallerHelper.WriteLog("  !ERROR: Setting McAfee User returned error " + InstallerHelper.GetResultDescription(assignResult));
                                                    InstallerHelper.WriteLog("  The web portal will be required to complete configuration.");
                                                    this.usewebportal = true;
                                                    break;
                                                }
                                            }
                                            SetProgressValue(80);
                                            System.Threading.Thread.Sleep(2000);
                                        }

                                        bool machineMoved = false;
                                        // The move and policy steps need a successful assignment;
                                        // without one, the progress stays at its last value and
                                        // the loop ends.
                                        if (userAssigned)
                                        {
                                            SetInstallationSatus("Move machine...");
                                            InstallerHelper.WriteLog("  Checking whether " + Environment.MachineName + " is in the group: " + ConfigurationManager.AppSettings["DefaultMachineGroup"]);
                                            // Only a machine still in the configured
                                            // DefaultMachineGroup is moved; a machine already
                                            // elsewhere keeps its group and policy.
                                            if (mcservice.IsMachineInGroup(Environment.MachineName, ConfigurationManager.AppSettings["DefaultMachineGroup"]))
                                            {
                                                InstallerHelper.WriteLog("    Machine is in the deployment group");
                                                // This uses the same last-two-digits suffix as the
                                                // new user's group, so machine and user land in
                                                // matching groups.
                                                string machineGroup = ConfigurationManager.AppSettings["MachineGroup"] + empid.Substring(empid.Length - 2);
                                                InstallerHelper.WriteLog("  Moving " + Environment.MachineName + " to the encryption group: " + machineGroup);
                                                // The target is MachineGroup plus the last two
                                                // characters of empid, e.g. "Machines" with "123456"
                                                // gives "Machines56".
                                                string moveResult = mcservice.MoveMachine(Environment.MachineName, machineGroup);
                                                if (!InstallerHelper.AnalyzeResult(moveResult))
                                                {
                                                    InstallerHelper.WriteLog("  !ERROR: Moving McAfee Machine returned error " + InstallerHelper.GetResultDescription(moveResult));
                                                    InstallerHelper.WriteLog("  The web portal will be required to complete configuration.");
                                                    this.usewebportal = true;
                                                    break;
                                                }
                                                machineMoved = true;
                                            }
                                            else
                                            {
                                                InstallerHelper.WriteLog("  Machine policy will not be updated as the machine is not in the deployment group.");
                                                machineMoved = false;
                                            }

                                            if (machineMoved)
                                            {
                                                // Same group name as the move target, so the policy
                                                // applied matches the group the machine was just
                                                // moved to.
                                                string policyGroup = ConfigurationManager.AppSettings["MachineGroup"] + empid.Substring(empid.Length - 2);
                                                InstallerHelper.WriteLog("  Updating policy for " + Environment.MachineName + " using group: " + policyGroup);
                                                string policyResult = mcservice.SetMachineConfigToGroup(Environment.MachineName, policyGroup, true);
                                                InstallerHelper.WriteLog("  Policy update returned: " + policyResult);
                                                // A rejected policy update leaves the prompt loop
                                                // without switching to portal mode, so the normal
                                                // finish dialog is shown.
                                                if (!InstallerHelper.AnalyzeResult(policyResult))
                                                {
                                                    break;
                                                }
                                            }
                                            SetProgressValue(90);
                                            System.Threading.Thread.Sleep(2000);
                                        }
                                    }
                                    // Cancel on the success dialog ends the install with code 1100
                                    // before the machine steps or the client setup run.
                                    if (successResult == DialogResult.Cancel)
                                    {
                                        InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                                        this.returncode = 1100;
                                        SetThisDialogResult(DialogResult.OK);
                                        return;
                                    }
                                }
                                else if (demoResult == DialogResult.Cancel)
                                {
                                    // The demonstration form's own codes 161 and 162 become the
                                    // wrapper's return code unchanged.
                                    if (frmdemo.ReturnCode == 161)
                                    {
                                        InstallerHelper.WriteLog("  User exited the correct Encryption password screen.");
                                        InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                                        promptAgain = false;
                                        this.returncode = frmdemo.ReturnCode;
                                        SetThisDialogResult(DialogResult.OK);
                                        return;
                                    }
                                    else if (frmdemo.ReturnCode == 162)
                                    {
                                        InstallerHelper.WriteLog("  User exited the correct Encryption user name screen.");
                                        InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                                        promptAgain = false;
                                        this.returncode = frmdemo.ReturnCode;
                                        SetThisDialogResult(DialogResult.OK);
                                        return;
                                    }
                                    else
                                    {
                                        InstallerHelper.WriteLog("  User canceled the demonstration screen.");
                                        // Any other cancel repeats the account prompt and the
                                        // demonstration on the next pass of the loop.
                                        promptAgain = true;
                                    }
                                }
                            }
                            else
                            {
                                // Leaving the account prompt without OK ends the install with code
                                // 110, before any machine step.
                                InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                                promptAgain = false;
                                this.returncode = 110;
                                SetThisDialogResult(DialogResult.OK);
                                return;
                            }
                        }
                        // The client is installed after the prompt loop ends, unless it ended the
                        // install.
                        if (!InstallMcAfeeClient())
                        {
                            return;
                        }
                    }
                    #endregion Normal Network process
                }
                #endregion Domain User

                #region Local User

                else
                {
                    // A non-domain account cannot be registered through the service, so
                    // configuration always goes through the portal.
                    this.usewebportal = true;
                    if (!InstallMcAfeeClient())
                    {
                        return;
                    }
                }
                #endregion Local User

                #region ClearUp
                // Reached by the domain-user and local-user branches after a successful client
                // setup; the no-network branch has already returned.
                if (this.usewebportal)
                {
                    using (EncryptionUILibrary.Processes.frmInstallFinishWithPortal frmfin = new EncryptionUILibrary.Processes.frmInstallFinishWithPortal())
                    {
                        frmfin.ShowDialog();
                        try
                        {
                            IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShellClass();
                            IWshRuntimeLibrary.IWshURLShortcut urlcut = (IWshRuntimeLibrary.IWshURLShortcut)shell.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + @"\Configure Encryption.url");
                            urlcut.TargetPath = ConfigurationManager.AppSettings["KM_EncryptionStepByStep"];
                            urlcut.Save();
                        }
                        catch (System.Exception e)
                        {
                            InstallerHelper.WriteLog("  Creat short cut error:" + e.Message);
                        }
                    }

                }
                else
                {
                    // In normal mode there is no desktop shortcut, only the finish form.
                    using (EncryptionUILibrary.Processes.frmInstallFinish frmf = new EncryptionUILibrary.Processes.frmInstallFinish())
                    {
                        frmf.ShowDialog();
                    }
                }
                #endregion ClearUp

                #region Register Healthcheck
                // Same health-check registration as the no-network branch, chosen by the same OS
                // bitness test.
                string HealthCheckPath = Application.StartupPath + @"\HealthCheck.exe";
                InstallerHelper.WriteLog("  healthcheck path is:" + HealthCheckPath);
                if (File.Exists(HealthCheckPath))
                {
                    InstallerHelper.WriteLog("  Configuring the healthcheck script");
                    if (InstallerHelper.GetOSBit() == 64)
                    {
                        InstallerHelper.WriteLog("    Writing trigger to use HKLM wow6432node");
                        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Run\", "eepc_healthcheck", "\"" + HealthCheckPath + "\"");
                    }
                    else
                    {
                        InstallerHelper.WriteLog("    Writing trigger to use regular HKLM run registry path");
                        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Run\", "eepc_healthcheck", "\"" + HealthCheckPath + "\"");
                    }
                }
                // Records whether the portal is needed in both registry locations; each is stored
                // as the string True or False.
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\MellaDor\EEPC\", "UseWebPortal", usewebportal);
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\MellaDor\ClientInventory\SmartClient\", "UseWebPortal", usewebportal);
                //end registry action
                #endregion Register Healthcheck

                InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                // Code 0 is set only after the finish dialog and the registry writes have
                // completed.
                this.returncode = 0;

                SetThisDialogResult(DialogResult.OK);
            }
            catch (System.Exception e)
            {
                // Details of the exception are logged only in debug mode; the exit code is 111 in
                // every case.
                if (InstallerHelper.IsDebug)
                {
                    InstallerHelper.WriteLog("  Unknown exception, the Message is: " + e.Message);
                    InstallerHelper.WriteLog("  Unknown exception, the StackTrace is: " + e.StackTrace);
                    InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                }
                this.returncode = 111;
                SetThisDialogResult(DialogResult.OK);
            }
        }

        #region Install Client
        /// <summary>
        /// Logs the setup's exit code, then clears the restore points on C:\ whatever that code is;
        /// a failure while clearing is only logged. Progress reaches 100 even when the clearing
        /// fails.
        /// </summary>
        private void ClientSetupFinished(int code)
        {
            InstallerHelper.WriteLog("  Installation of the Encryption Client returned code " + code);
            InstallerHelper.WriteLog("  Installation successful.  Clearing system restore points.");
            try
            {
                InstallerHelper.ClearSystemRestorePoints("C:\\");
                InstallerHelper.WriteLog("  Installation successful.  Clearing system restore points successfully.");
            }
            catch (Exception ex)
            {
                InstallerHelper.WriteLog("  Clearing system restore points exception " + ex.Message);
            }

            InstallerHelper.WriteLog("  Finished installing the McAfee client.");
            SetProgressValue(100);
        }
        /// <summary>
        /// Runs the client setup from the start-up folder and blocks the worker thread until it
        /// exits. It returns true once setup has finished, whatever its exit code, and false only
        /// when the file is missing. Callers must return at once on false, because the form is
        /// already closing with code 112.
        /// </summary>
        private bool InstallMcAfeeClient()
        {
            SetIconVisible(true);
            InstallerHelper.WriteLog("  Please wait while the PC Encryption software is installed on your PC...");

            // The client setup must sit in the start-up folder. Without it the install ends with
            // code 112 and false is returned.
            if (File.Exists(Application.StartupPath + @"\hp_eepc.exe"))
            {
                // The Process is disposed once its exit code has been read and passed on.
                using (Process install = new Process())
                {
                    install.StartInfo.FileName = Application.StartupPath + @"\hp_eepc.exe";
                    install.StartInfo.Arguments = ""; //Command line switches are no longer used for the MSI
                    install.Start();
                    // Blocks only the worker thread; the UI thread stays free to paint the
                    // progress form.
                    install.WaitForExit();

                    ClientSetupFinished(install.ExitCode);
                }
                // True means setup ran, not that it succeeded; the exit code is only logged by
                // ClientSetupFinished.
                return true;
            }
            else
            {
                InstallerHelper.WriteLog("  !ERROR - The IXVEVO Encryption Client software was not found in the local path (" + Application.StartupPath + ")");
                InstallerHelper.WriteLog("<--- Exiting the IXVEVO Encryption Wrapper --->");
                // Sets the code and closes the form here, so each caller only has to return.
                this.returncode = 112;
                SetThisDialogResult(DialogResult.OK);
                return false;
            }
        }
        #endregion

        #region Delegate Method
        /// <summary>
        /// Password error form for the demonstration: its reset and change buttons call
        /// ResetPassword and SetNewPassword; its result is returned to the demonstration form.
        /// </summary>
        private DialogResult ShowPasswordErrorOnDemostration()
        {
            EncryptionUILibrary.Processes.frmDemonstrationPasswordError frm = new EncryptionUILibrary.Processes.frmDemonstrationPasswordError();
            frm.resetpwd = new EncryptionUILibrary.Processes.ResetPasswordInvoke(ResetPassword);
            frm.changepwd = new EncryptionUILibrary.Processes.ChangePasswordInvoke(SetNewPassword);
            return frm.ShowDialog();
        }

        /// <summary>
        /// Static, so it uses a new proxy from ServiceProxy.GetService instead of the instance's
        /// mcservice; the call has no retry, so an exception propagates to the calling form.
        /// </summary>
        private static string ResetPassword()
        {
            InstallerHelper.WriteLog("  Start resetting password");
            McAfee.McAfeeService tempMCService = ServiceProxy.GetService();
            string restResult = tempMCService.ResetPassword();
            InstallerHelper.WriteLog("  End resetting password");
            return restResult;
        }

        /// <summary>
        /// This method to change the password.
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        private static string SetNewPassword(string password)
        {
            // Changes the account from the fixed default password to the given one, using a new
            // proxy and no retry.
            InstallerHelper.WriteLog("  Start setting new password");
            McAfee.McAfeeService tempMcfService = ServiceProxy.GetService();
            // The address is fetched and lower-cased again, matching how Start forms usermail.
            string restResult = tempMcfService.ChangePassword(InstallerHelper.GetUserMail().ToLower(), "12345", password);
            InstallerHelper.WriteLog("  End setting new password");
            return restResult;
        }

        /// <summary>
        /// Shows the user error form with the lower-cased mail of the logged-on user; its result
        /// goes back to the demonstration form.
        /// </summary>
        private DialogResult ShowUserErrorOnDemostration()
        {
            EncryptionUILibrary.Processes.frmDemonstrationUserError frm = new EncryptionUILibrary.Processes.frmDemonstrationUserError();
            frm.UserMail = InstallerHelper.GetUserMail().ToLower();
            return frm.ShowDialog();
        }

        /// <summary>
        /// Callback for the demonstration form: the typed password is sent as the old password and
        /// the fixed default as the new one, with the same bounded retry as Start.
        /// </summary>
        private string ChangePassword(string password)
        {
            McAfee.McAfeeService tempMcfService = ServiceProxy.GetService();

            int retries = 0;
            // Re-reads MaxRetryTimes on each call; a missing or non-numeric value throws before
            // any service call.
            int maxRetryTimes = int.Parse(System.Configuration.ConfigurationManager.AppSettings["MaxRetryTimes"]);
            string result = string.Empty;

            while (true)
            {
                try
                {
                    InstallerHelper.WriteLog("  Start Changing password");
                    // The reply is returned to the demonstration form unchanged; this method does
                    // not check it.
                    result = tempMcfService.ChangePassword(InstallerHelper.GetUserMail().ToLower(), password, "12345");
                    InstallerHelper.WriteLog("  End Changing password");
                    break;
                }
                catch (System.Exception ex)
                {
                    if (retries < maxRetryTimes)
                    {
                        retries++;
                        InstallerHelper.WriteLog("  !ERROR: " + ex.Message);
                        InstallerHelper.WriteLog("  Retry : " + (retries + 1).ToString() + " times.");
                    }
                    else
                    {
                        InstallerHelper.WriteLog("  !ERROR: " + ex.Message);
                        break;
                    }
                }
            }

            // An empty string is returned when every attempt threw.
            return result;
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only components is disposed here; controls added to panel1 are released through the
            // base class's disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base call runs whether disposing is true or false.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pbInstallation = new System.Windows.Forms.ProgressBar();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblMessage = new System.Windows.Forms.Label();
            this.gbMessage = new System.Windows.Forms.GroupBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel1.SuspendLayout();
            this.gbMessage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.Controls.Add(this.gbMessage);
            this.panel1.Controls.Add(this.pbInstallation);
            this.panel1.Controls.Add(this.lblStatus);
            this.panel1.Controls.Add(this.lblMessage);
            //
            // pbInstallation
            //
            this.pbInstallation.Location = new System.Drawing.Point(70, 274);
            this.pbInstallation.Maximum = 170;
            this.pbInstallation.Name = "pbInstallation";
            this.pbInstallation.Size = new System.Drawing.Size(520, 23);
            this.pbInstallation.TabIndex = 20;
            //
            // lblStatus
            //
            this.lblStatus.AutoSize = true;
            this.lblStatus.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.Location = new System.Drawing.Point(67, 244);
            this.lblStatus.MaximumSize = new System.Drawing.Size(800, 0);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(124, 16);
            this.lblStatus.TabIndex = 19;
            this.lblStatus.Text = "Installation progress";
            //
            // lblMessage
            //
            this.lblMessage.AutoSize = true;
            this.lblMessage.Font = new System.Drawing.Font("Arial", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.Location = new System.Drawing.Point(67, 117);
            this.lblMessage.MaximumSize = new System.Drawing.Size(470, 0);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(349, 24);
            this.lblMessage.TabIndex = 18;
            this.lblMessage.Text = "Preparing to install PC Encryption";
            //
            // gbMessage
            //
            this.gbMessage.Controls.Add(this.label18);
            this.gbMessage.Controls.Add(this.label10);
            this.gbMessage.Controls.Add(this.label13);
            this.gbMessage.Controls.Add(this.pictureBox1);
            this.gbMessage.Location = new System.Drawing.Point(71, 332);
            this.gbMessage.Name = "gbMessage";
            this.gbMessage.Size = new System.Drawing.Size(520, 78);
            this.gbMessage.TabIndex = 52;
            this.gbMessage.TabStop = false;
            this.gbMessage.Visible = false;
            //
            // label18
            //
            this.label18.AutoSize = true;
            this.label18.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label18.Location = new System.Drawing.Point(36, 35);
            this.label18.MaximumSize = new System.Drawing.Size(500, 0);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(441, 32);
            this.label18.TabIndex = 47;
            this.label18.Text = "restart your PC at least two times before your PC is fully configured for PC Encr" +
    "yption.";
            //
            // label10
            //
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(107, 19);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(382, 16);
            this.label10.TabIndex = 44;
            this.label10.Text = "After PC Encryption has been installed, you will be prompted to  ";
            //
            // label13
            //
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(36, 19);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(77, 16);
            this.label13.TabIndex = 43;
            this.label13.Text = "Important: ";
            //
            // pictureBox1
            //
            this.pictureBox1.Image = global::IXVEVO.EVTEDEX.EUS.Encryption.Installation.Wrapper.Properties.Resources.Info;
            this.pictureBox1.Location = new System.Drawing.Point(6, 19);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(26, 26);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 42;
            this.pictureBox1.TabStop = false;
            //
            // frmInstallProcess
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Name = "frmInstallProcess";
            this.Text = "Please wait while the PC Encryption software is installed on your PC";
            this.Load += new System.EventHandler(this.frmInstallProcess_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.gbMessage.ResumeLayout(false);
            this.gbMessage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code
    }
}
