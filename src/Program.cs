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
            // The process ends with the wizard's return code as soon as its window closes.
            wizard.FormClosed += (sender, e) => Environment.Exit(wizard.ReturnCode);
            wizard.ShowDialog();
            return wizard.ReturnCode;
        }
    }
}
