namespace EncryptionUILibrary.ErrorMessage
{
    /// <summary>
    /// The BIOS maker is not one that PC Encryption supports (return code 103).
    /// </summary>
    public class frmNotSupportedBIOS : frmMessage
    {
        public frmNotSupportedBIOS()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblText.Text = "The BIOS of this PC is not supported by PC Encryption. The installation will exit.";
            this.Name = "frmNotSupportedBIOS";
            this.Text = "BIOS not supported";
        }

        #endregion Windows Form Designer generated code
    }
}
