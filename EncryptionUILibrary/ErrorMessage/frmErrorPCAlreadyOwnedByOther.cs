/*
 * Fixed-text error window for a PC registered to another user. InitializeComponent sets its
 * message and title once, and the class adds no button of its own.
 */
namespace EncryptionUILibrary.ErrorMessage
{
    /// <summary>
    /// The encryption server has this PC under another owner (return code 108).
    /// </summary>
    public class frmErrorPCAlreadyOwnedByOther : frmMessage
    {
        public frmErrorPCAlreadyOwnedByOther()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblText.Text = "This PC is registered on the encryption server to another user. Ask the owner of the PC, or the Help Desk, to release it, then start the installation again.";
            this.Name = "frmErrorPCAlreadyOwnedByOther";
            this.Text = "PC owned by another user";
        }

        #endregion Windows Form Designer generated code
    }
}
