using System;

namespace EncryptionUILibrary.Processes
{
    /// <summary>
    /// The finish when the PC is not on the company network: the client is installed, and the PC
    /// MachineName is to be configured on the web portal once it is connected.
    /// </summary>
    public class frmInstallFinishWithPortalNoNetwork : frmMessage
    {
        public frmInstallFinishWithPortalNoNetwork()
        {
            InitializeComponent();
        }

        public string MachineName { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            this.lblText.Text = "PC Encryption has been installed on " + MachineName + ", but the PC is not connected to IXVEVO's network. Once it is connected, open \"Configure Encryption\" on your desktop to configure " + MachineName + " on the web portal.";
            base.OnLoad(e);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Name = "frmInstallFinishWithPortalNoNetwork";
            this.Text = "No connection to IXVEVO's network";
        }

        #endregion Windows Form Designer generated code
    }
}
