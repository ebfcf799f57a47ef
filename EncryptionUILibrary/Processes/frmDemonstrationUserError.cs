/*
 * Tells the user the typed name was wrong and names the expected one. The text is built when the
 * window loads, so the caller sets UserMail before showing it.
 */
using System;
using System.Windows.Forms;

namespace EncryptionUILibrary.Processes
{
    /// <summary>
    /// The demonstration's user name was not UserMail. Try again closes with OK, Exit with Cancel.
    /// </summary>
    public class frmDemonstrationUserError : frmMessage
    {
        private Button btnExit;

        public frmDemonstrationUserError()
        {
            InitializeComponent();
        }

        public string UserMail { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            // Runs on load, not in the constructor, so a UserMail set at any time before Show
            // appears in the message.
            this.lblText.Text = "The user name is not correct. Your encryption user name is " + UserMail + ".";
            base.OnLoad(e);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.btnOK.Text = "Try again";
            this.btnExit = AddButton("Exit", System.Windows.Forms.DialogResult.Cancel);
            this.CancelButton = this.btnExit;
            this.Name = "frmDemonstrationUserError";
            this.Text = "Wrong user name";
        }

        #endregion Windows Form Designer generated code
    }
}
