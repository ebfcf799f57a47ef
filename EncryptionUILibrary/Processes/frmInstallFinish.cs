namespace EncryptionUILibrary.Processes
{
    /// <summary>
    /// The normal finish: the client is installed and the PC is registered with the encryption
    /// server.
    /// </summary>
    public class frmInstallFinish : frmMessage
    {
        public frmInstallFinish()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblText.Text = "PC Encryption has been installed, and this PC is registered with the encryption server under your account. Restart your PC at least two times to finish the encryption set-up.";
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Name = "frmInstallFinish";
            this.Text = "PC Encryption installed";
        }

        #endregion Windows Form Designer generated code
    }
}
