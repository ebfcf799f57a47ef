namespace EncryptionUILibrary.ErrorMessage
{
    /// <summary>
    /// The user said the PC was not reimaged, so its name is not unique (return code 109).
    /// </summary>
    public class frmEorrorPCNameNeedToBeUnique : frmMessage
    {
        public frmEorrorPCNameNeedToBeUnique()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblText.Text = "Another active PC on the encryption server has the name of this PC. Each PC needs a unique name: rename this PC, then start the installation again.";
            this.Name = "frmEorrorPCNameNeedToBeUnique";
            this.Text = "PC name must be unique";
        }

        #endregion Windows Form Designer generated code
    }
}
