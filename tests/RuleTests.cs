using EncryptionUILibrary.Processes;
using IXVEVO.EVTEDEX.EUS.Encryption.Installation.EncryptionInstallerHelper;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Wrapper.Tests
{
    /// <summary>
    /// The rules that the jobs rest on, run in this process.
    /// </summary>
    public class RuleTests
    {
        private const string Mail = WizardRun.Mail;

        [Fact]
        public void ResultRules()
        {
            Assert.True(InstallerHelper.AnalyzeResult("Success"));
            Assert.False(InstallerHelper.AnalyzeResult("The password is too small"));
            Assert.True(InstallerHelper.AnalyzeConnectionResult("The user already exists"));
            Assert.False(InstallerHelper.AnalyzeConnectionResult(""));
            Assert.False(InstallerHelper.AnalyzeConnectionResult(null));
            Assert.Equal("The user already exists", InstallerHelper.GetResultDescription("The user already exists"));
            Assert.NotEmpty(InstallerHelper.GetResultDescription(""));
        }

        [Fact]
        public void ChecksReadTheWmiData()
        {
            using (WizardRun pc = new WizardRun())
            {
                string wmi = Path.Combine(pc.Dir, "wmi");
                Environment.SetEnvironmentVariable("WMI_DATA", wmi);
                pc.SetWmi("ds_user", "DS_sAMAccountName", Environment.UserName);
                Assert.True(InstallerHelper.CheckHPNetWork());
                Assert.True(InstallerHelper.IsWindows7());
                Assert.Equal("Root.Admin@ixvevo.net", InstallerHelper.GetUserMail());
                Assert.Equal("20416578", InstallerHelper.GetEmployeeNO());

                // The company domain counts only on an IP-enabled adapter, and only as a whole name.
                File.WriteAllText(Path.Combine(wmi, "Win32_NetworkAdapterConfiguration.txt"), "IPEnabled=False\nDNSDomain=ixvevo.net\n\nIPEnabled=True\nDNSDomain=notixvevo.net\n");
                Assert.False(InstallerHelper.CheckHPNetWork());

                pc.SetWmi("Win32_OperatingSystem", "Version", "10.0.19045");
                pc.SetWmi("Win32_OperatingSystem", "OSArchitecture", "32-bit");
                Assert.Equal(10f, InstallerHelper.GetOSVersion());
                Assert.Equal(32, InstallerHelper.GetOSBit());
                Assert.False(InstallerHelper.IsWindows7());

                // A failed query finds nothing.
                File.Delete(Path.Combine(wmi, "Win32_BIOS.txt"));
                Assert.False(InstallerHelper.IsBIOSSupported());

                // Only the restore points of the drive's volume go; no volume, no clearing.
                File.WriteAllText(Path.Combine(wmi, "Win32_Volume.txt"), "DriveLetter=C:\nDeviceID=\\\\?\\Volume{c}\\\n\nDriveLetter=D:\nDeviceID=\\\\?\\Volume{d}\\\n");
                File.WriteAllText(Path.Combine(wmi, "Win32_ShadowCopy.txt"), "ID=1\nVolumeName=\\\\?\\Volume{c}\\\n\nID=2\nVolumeName=\\\\?\\Volume{d}\\\n\nID=3\nVolumeName=\\\\?\\Volume{c}\\\n");
                InstallerHelper.ClearSystemRestorePoints("C:\\");
                Assert.Equal("ID=2\nVolumeName=\\\\?\\Volume{d}\\", File.ReadAllText(Path.Combine(wmi, "Win32_ShadowCopy.txt")).Trim());
                Assert.Throws<InvalidOperationException>(() => InstallerHelper.ClearSystemRestorePoints("E:\\"));
                Environment.SetEnvironmentVariable("WMI_DATA", null);
            }
        }

        [Fact]
        public void SetPasswordRefusesEmptyOrUnmatchedEntries()
        {
            using (frmSetPassword form = new frmSetPassword())
            {
                Assert.Equal(DialogResult.None, Submit(form, "", ""));
                Assert.Equal(DialogResult.None, Submit(form, "secret123", "secret124"));
                Assert.Null(form.UserPassword);
                Assert.Equal(DialogResult.OK, Submit(form, "secret123", "secret123"));
                Assert.Equal("secret123", form.UserPassword);
            }
        }

        private static DialogResult Submit(frmSetPassword form, string password, string confirm)
        {
            form.Controls.Find("txtPassword", true)[0].Text = password;
            form.Controls.Find("txtConfirm", true)[0].Text = confirm;
            Click(form);
            return form.DialogResult;
        }

        /// <summary>
        /// Clicks the window's OK button without showing it: a window left on the display would
        /// stand in the way of the wizard's windows of the same title.
        /// </summary>
        private static void Click(Form form)
        {
            typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form.Controls.Find("btnOK", true)[0], new object[] { EventArgs.Empty });
        }

        [Fact]
        public void DemonstrationBranches()
        {
            // The user name is trimmed and lower-cased; a password that the server takes as the old
            // one closes with OK.
            Demonstrate(" Root.Admin@IXVEVO.net ", "The password is too small", DialogResult.Cancel, DialogResult.OK, 0);
            Demonstrate(Mail, "Success", DialogResult.Cancel, DialogResult.OK, 0);
            // A wrong password: Exit from its window gives 161, Try again stays.
            Demonstrate(Mail, "The password is incorrect", DialogResult.Cancel, DialogResult.Cancel, 161);
            Demonstrate(Mail, "The password is incorrect", DialogResult.OK, DialogResult.None, 0);
            // A wrong user name is not sent to the server: Exit gives 162, Try again stays.
            Demonstrate("someone@ixvevo.net", null, DialogResult.Cancel, DialogResult.Cancel, 162);
            Demonstrate("someone@ixvevo.net", null, DialogResult.OK, DialogResult.None, 0);
        }

        private static void Demonstrate(string user, string reply, DialogResult errorWindow, DialogResult result, int code)
        {
            using (frmDemonstration form = new frmDemonstration())
            {
                string sent = null;
                form.UserMail = Mail;
                form.changepwd = password => { sent = password; return reply; };
                form.ShowPWDError = () => errorWindow;
                form.ShowUserError = () => errorWindow;
                form.Controls.Find("txtUser", true)[0].Text = user;
                form.Controls.Find("txtPassword", true)[0].Text = "typed1234";
                Click(form);
                Assert.Equal(result, form.DialogResult);
                Assert.Equal(code, form.ReturnCode);
                Assert.Equal(reply == null ? null : "typed1234", sent);
            }
        }
    }
}
