/*
 * Help window opened after a wrong demonstration password. Its two buttons call the web service
 * through resetpwd or changepwd and show the reply without closing the window, which stays open
 * for Try again or Exit.
 */
using System;
using System.Windows.Forms;

namespace EncryptionUILibrary.Processes
{
    /// <summary>
    /// The demonstration's password was wrong. The user may reset the password (resetpwd) or set a
    /// new one (changepwd), and sees the reply; Try again closes with OK, Exit with Cancel.
    /// </summary>
    public class frmDemonstrationPasswordError : frmMessage
    {
        private Label lblNewPassword;
        private TextBox txtNewPassword;
        private Button btnSetNewPassword;
        private Button btnResetPassword;
        private Label lblReply;
        private Button btnExit;

        /// <summary>
        /// Both delegates must be set before either button is clicked. ShowReply catches what they
        /// throw, including the exception from invoking a null delegate.
        /// </summary>
        public ResetPasswordInvoke resetpwd;
        public ChangePasswordInvoke changepwd;

        public frmDemonstrationPasswordError()
        {
            InitializeComponent();
        }

        private void btnSetNewPassword_Click(object sender, EventArgs e)
        {
            ShowReply(() => changepwd(txtNewPassword.Text));
        }

        private void btnResetPassword_Click(object sender, EventArgs e)
        {
            ShowReply(() => resetpwd());
        }

        /// <summary>
        /// Each call is a single attempt, so a failure to reach the web service is shown too.
        /// </summary>
        private void ShowReply(Func<string> call)
        {
            try
            {
                // The reply text is shown as it comes; this window does not judge whether it means
                // success or failure.
                lblReply.Text = "Reply: " + call();
            }
            catch (Exception ex)
            {
                lblReply.Text = "No reply: " + ex.Message;
            }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblNewPassword = new System.Windows.Forms.Label();
            this.txtNewPassword = new System.Windows.Forms.TextBox();
            this.btnSetNewPassword = new System.Windows.Forms.Button();
            this.btnResetPassword = new System.Windows.Forms.Button();
            this.lblReply = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.Controls.Add(this.lblNewPassword);
            this.panel1.Controls.Add(this.txtNewPassword);
            this.panel1.Controls.Add(this.btnSetNewPassword);
            this.panel1.Controls.Add(this.btnResetPassword);
            this.panel1.Controls.Add(this.lblReply);
            //
            // lblNewPassword
            //
            this.lblNewPassword.AutoSize = true;
            this.lblNewPassword.Location = new System.Drawing.Point(20, 120);
            this.lblNewPassword.Name = "lblNewPassword";
            this.lblNewPassword.Text = "New password:";
            //
            // txtNewPassword
            //
            this.txtNewPassword.Location = new System.Drawing.Point(120, 117);
            this.txtNewPassword.Name = "txtNewPassword";
            this.txtNewPassword.Size = new System.Drawing.Size(190, 20);
            this.txtNewPassword.TabIndex = 0;
            this.txtNewPassword.UseSystemPasswordChar = true;
            //
            // btnSetNewPassword
            //
            this.btnSetNewPassword.Location = new System.Drawing.Point(320, 114);
            this.btnSetNewPassword.Name = "btnSetNewPassword";
            this.btnSetNewPassword.Size = new System.Drawing.Size(140, 26);
            this.btnSetNewPassword.TabIndex = 1;
            this.btnSetNewPassword.Text = "Set new password";
            this.btnSetNewPassword.Click += new System.EventHandler(this.btnSetNewPassword_Click);
            //
            // btnResetPassword
            //
            this.btnResetPassword.Location = new System.Drawing.Point(20, 150);
            this.btnResetPassword.Name = "btnResetPassword";
            this.btnResetPassword.Size = new System.Drawing.Size(140, 26);
            this.btnResetPassword.TabIndex = 2;
            this.btnResetPassword.Text = "Reset password";
            this.btnResetPassword.Click += new System.EventHandler(this.btnResetPassword_Click);
            //
            // lblReply
            //
            this.lblReply.AutoSize = true;
            this.lblReply.Location = new System.Drawing.Point(20, 190);
            this.lblReply.Name = "lblReply";
            //
            // btnOK
            //
            this.btnOK.Text = "Try again";
            //
            // btnExit
            //
            this.btnExit = AddButton("Exit", System.Windows.Forms.DialogResult.Cancel);
            //
            // frmDemonstrationPasswordError
            //
            this.CancelButton = this.btnExit;
            this.ClientSize = new System.Drawing.Size(480, 280);
            this.lblText.Text = "The password is not correct. Try again, reset your encryption password to the default one (12345), or set a new password in place of the default one.";
            this.Name = "frmDemonstrationPasswordError";
            this.Text = "Wrong password";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code
    }
}
