using System.Windows.Forms;

namespace EncryptionUILibrary.ErrorMessage
{
    /// <summary>
    /// A PC of this name is active on the encryption server. Yes: this PC was reimaged, so the
    /// machine is reprovisioned; No: the name is not unique (return code 109).
    /// </summary>
    public class frmWarnningSameEncryptionPCName : frmMessage
    {
        private Button btnNo;

        public frmWarnningSameEncryptionPCName()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnOK.Text = "Yes";
            this.btnNo = AddButton("No", System.Windows.Forms.DialogResult.No);
            this.CancelButton = this.btnNo;
            this.lblText.Text = "A PC with the name of this PC is already active on the encryption server. Was this PC reimaged recently?";
            this.Name = "frmWarnningSameEncryptionPCName";
            this.Text = "PC name already active";
        }

        #endregion Windows Form Designer generated code
    }
}
