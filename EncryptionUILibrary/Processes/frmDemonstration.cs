/*
 * Modal practice logon whose Log on button runs btnOK_Click, which checks the user name against
 * UserMail and then checks the password through changepwd. Wrong input opens ShowUserError or
 * ShowPWDError, and only their Cancel closes this window, after ReturnCode has been set.
 */
using System;
using System.Windows.Forms;

namespace EncryptionUILibrary.Processes
{
    /// <summary>
    /// A practice of the logon that PC Encryption shows at start-up. The user name must be
    /// UserMail; the password is checked through changepwd. Closing after an error window's Exit
    /// leaves ReturnCode 162 (user name) or 161 (password); the window's own Cancel leaves 0.
    /// </summary>
    public class frmDemonstration : frmMessage
    {
        private Label lblUser;
        private TextBox txtUser;
        private Label lblPassword;
        private TextBox txtPassword;
        private Button btnCancel;

        /// <summary>
        /// All three delegates must be set before Log on is clicked, because btnOK_Click invokes
        /// them without a null check.
        /// </summary>
        public ChangePasswordInvoke changepwd;
        public ShowPasswordErrorWindow ShowPWDError;
        public ShowUserErrorWindow ShowUserError;

        /// <summary>
        /// Stays 0 unless an error window returns Cancel, so a Cancel result with 0 means the user
        /// left through this window's own Cancel or Esc.
        /// </summary>
        private int returncode;

        public frmDemonstration()
        {
            InitializeComponent();
        }

        public string UserMail { get; set; }

        public int ReturnCode
        {
            get { return returncode; }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (txtUser.Text.Trim().ToLower() != UserMail)
            {
                txtUser.Clear();
                txtPassword.Clear();
                if (ShowUserError() == DialogResult.Cancel)
                {
                    returncode = 162;
                    this.DialogResult = DialogResult.Cancel;
                }
                txtUser.Focus();
                return;
            }

            // "The password is too small" answers the change to the default password, so it
            // proves the typed password right, as "Success" does.
            string result = changepwd(txtPassword.Text);
            if (result == "Success" || result == "The password is too small")
            {
                this.DialogResult = DialogResult.OK;
                return;
            }
            txtPassword.Clear();
            if (ShowPWDError() == DialogResult.Cancel)
            {
                returncode = 161;
                this.DialogResult = DialogResult.Cancel;
            }
            txtPassword.Focus();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// btnOK gets DialogResult None so that a click never closes the window by itself; only
        /// btnOK_Click decides when to set DialogResult.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblUser = new System.Windows.Forms.Label();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.Controls.Add(this.lblUser);
            this.panel1.Controls.Add(this.txtUser);
            this.panel1.Controls.Add(this.lblPassword);
            this.panel1.Controls.Add(this.txtPassword);
            //
            // lblUser
            //
            this.lblUser.AutoSize = true;
            this.lblUser.Location = new System.Drawing.Point(70, 150);
            this.lblUser.Name = "lblUser";
            this.lblUser.Text = "User name:";
            //
            // txtUser
            //
            this.txtUser.Location = new System.Drawing.Point(220, 147);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(250, 20);
            this.txtUser.TabIndex = 0;
            //
            // lblPassword
            //
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(70, 185);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = "Password:";
            //
            // txtPassword
            //
            this.txtPassword.Location = new System.Drawing.Point(220, 182);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(250, 20);
            this.txtPassword.TabIndex = 1;
            this.txtPassword.UseSystemPasswordChar = true;
            //
            // btnOK
            //
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnOK.Text = "Log on";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            //
            // btnCancel
            //
            this.btnCancel = AddButton("Cancel", System.Windows.Forms.DialogResult.Cancel);
            //
            // frmDemonstration
            //
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.lblText.Text = "This is a practice of the logon that PC Encryption shows at each start-up. Log on with your encryption user name (your e-mail address) and your encryption password.";
            this.Name = "frmDemonstration";
            this.Text = "Logon demonstration";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code
    }
}
