/*
 * Confirmation window shown after the demonstration, with the inherited OK and an added Cancel
 * button. The caller reads its DialogResult to decide whether to go on or stop.
 */
using System.Windows.Forms;

namespace EncryptionUILibrary.ErrorMessage
{
    /// <summary>
    /// The password demonstration succeeded. OK goes on to register the PC; Cancel stops the
    /// install (return code 1100).
    /// </summary>
    public class frmSuccessFinishEnterCredentialInWrapper : frmMessage
    {
        private Button btnCancel;

        public frmSuccessFinishEnterCredentialInWrapper()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.btnCancel = AddButton("Cancel", System.Windows.Forms.DialogResult.Cancel);
            this.CancelButton = this.btnCancel;
            this.lblText.Text = "You logged on with your encryption user name and password. Use them at each start-up once PC Encryption is installed. Click OK to register this PC and install PC Encryption.";
            this.Name = "frmSuccessFinishEnterCredentialInWrapper";
            this.Text = "Demonstration complete";
        }

        #endregion Windows Form Designer generated code
    }
}
