using System;
using System.Windows.Forms;

namespace IXVEVO.EVTEDEX.EUS.Encryption.Installation.Wrapper
{
    internal static class Program
    {
        /// <summary>
        /// Shows the wizard and hands its return code to the caller as the exit code.
        /// </summary>
        [STAThread]
        private static int Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            frmInstallProcess wizard = new frmInstallProcess();
            // After an early exit the wizard's worker thread goes on, so the process ends as soon
            // as the window closes, before that thread can reach the closed window.
            wizard.FormClosed += (sender, e) => Environment.Exit(wizard.ReturnCode);
            wizard.ShowDialog();
            return wizard.ReturnCode;
        }
    }
}
