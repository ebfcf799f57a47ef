/*
 * Fixed-text error window for a run without administrator rights. InitializeComponent, called from
 * the constructor, sets only the message, title and name, and adds no button.
 */
namespace EncryptionUILibrary.ErrorMessage
{
    /// <summary>
    /// The wrapper was not started with administrator rights (return code 100).
    /// </summary>
    public class frmErrorNotAdmin : frmMessage
    {
        public frmErrorNotAdmin()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblText.Text = "PC Encryption must be installed from an account with administrator rights. Start the installation again as an administrator.";
            this.Name = "frmErrorNotAdmin";
            this.Text = "Administrator rights required";
        }

        #endregion Windows Form Designer generated code
    }
}
