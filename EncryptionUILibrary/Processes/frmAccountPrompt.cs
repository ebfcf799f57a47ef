/*
 * Window that shows the user's encryption user name, UserMail, before the demonstration. The
 * caller reads the result: OK, or Cancel, which Esc also gives.
 */
using System;
using System.Windows.Forms;

namespace EncryptionUILibrary.Processes
{
    /// <summary>
    /// Shows UserMail as the encryption user name and asks to go on to the logon demonstration.
    /// </summary>
    public class frmAccountPrompt : frmMessage
    {
        private Button btnCancel;

        public frmAccountPrompt()
        {
            InitializeComponent();
        }

        public string UserMail { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            // The text is built at load because UserMail is assigned only after construction. A
            // null UserMail leaves the name blank in the text.
            this.lblText.Text = "Your encryption user name is " + UserMail + ". Click OK to practise the logon that PC Encryption shows at each start-up, with this user name and your encryption password.";
            base.OnLoad(e);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.btnCancel = AddButton("Cancel", System.Windows.Forms.DialogResult.Cancel);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Name = "frmAccountPrompt";
            this.Text = "Your encryption account";
        }

        #endregion Windows Form Designer generated code
    }
}
