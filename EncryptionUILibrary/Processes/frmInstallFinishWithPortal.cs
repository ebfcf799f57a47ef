namespace EncryptionUILibrary.Processes
{
    /// <summary>
    /// The finish through the web portal: the client is installed, and the desktop shortcut
    /// "Configure Encryption" leads to the portal.
    /// </summary>
    public class frmInstallFinishWithPortal : frmMessage
    {
        public frmInstallFinishWithPortal()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblText.Text = "PC Encryption has been installed, but this PC could not be registered with the encryption server. Open \"Configure Encryption\" on your desktop to finish the configuration on the web portal.";
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Name = "frmInstallFinishWithPortal";
            this.Text = "Finish on the web portal";
        }

        #endregion Windows Form Designer generated code
    }
}
