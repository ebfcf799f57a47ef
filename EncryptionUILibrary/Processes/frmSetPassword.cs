/*
 * Collects a new password in two masked boxes and hands it back through UserPassword, which stays
 * null unless a check passes. btnOK is given no dialog result, so btnOK_Click alone decides
 * whether the window closes; Cancel closes it without setting UserPassword.
 */
using System;
using System.Windows.Forms;

namespace EncryptionUILibrary.Processes
{
    /// <summary>
    /// Asks for the encryption password twice. OK refuses an empty or unmatched entry and stays
    /// open; else it keeps the entry in UserPassword and closes with OK.
    /// </summary>
    public class frmSetPassword : frmMessage
    {
        private Label lblPassword;
        private TextBox txtPassword;
        private Label lblConfirm;
        private TextBox txtConfirm;
        private Label lblError;
        private Button btnCancel;

        public frmSetPassword()
        {
            InitializeComponent();
        }

        public string UserPassword { get; private set; }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Two empty boxes match each other, so they are refused here before the comparison.
            if (txtPassword.Text.Length == 0)
            {
                lblError.Text = "Type a password.";
            }
            else if (txtPassword.Text != txtConfirm.Text)
            {
                lblError.Text = "The two passwords do not match. Type them again.";
                // Only the confirmation box is cleared; the first password keeps its text, so the
                // user retypes just one.
                txtConfirm.Clear();
            }
            else
            {
                UserPassword = txtPassword.Text;
                this.DialogResult = DialogResult.OK;
            }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblConfirm = new System.Windows.Forms.Label();
            this.txtConfirm = new System.Windows.Forms.TextBox();
            this.lblError = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.Controls.Add(this.lblPassword);
            this.panel1.Controls.Add(this.txtPassword);
            this.panel1.Controls.Add(this.lblConfirm);
            this.panel1.Controls.Add(this.txtConfirm);
            this.panel1.Controls.Add(this.lblError);
            //
            // lblPassword
            //
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(70, 150);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = "Password:";
            //
            // txtPassword
            //
            this.txtPassword.Location = new System.Drawing.Point(220, 147);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(250, 20);
            this.txtPassword.TabIndex = 0;
            this.txtPassword.UseSystemPasswordChar = true;
            //
            // lblConfirm
            //
            this.lblConfirm.AutoSize = true;
            this.lblConfirm.Location = new System.Drawing.Point(70, 185);
            this.lblConfirm.Name = "lblConfirm";
            this.lblConfirm.Text = "Confirm password:";
            //
            // txtConfirm
            //
            this.txtConfirm.Location = new System.Drawing.Point(220, 182);
            this.txtConfirm.Name = "txtConfirm";
            this.txtConfirm.Size = new System.Drawing.Size(250, 20);
            this.txtConfirm.TabIndex = 1;
            this.txtConfirm.UseSystemPasswordChar = true;
            //
            // lblError
            //
            this.lblError.AutoSize = true;
            this.lblError.ForeColor = System.Drawing.Color.Red;
            this.lblError.Location = new System.Drawing.Point(70, 220);
            this.lblError.Name = "lblError";
            //
            // btnOK
            //
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            //
            // btnCancel
            //
            this.btnCancel = AddButton("Cancel", System.Windows.Forms.DialogResult.Cancel);
            //
            // frmSetPassword
            //
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.lblText.Text = "Choose the password of your encryption account. PC Encryption will ask for it, with your e-mail address as the user name, each time the PC starts.";
            this.Name = "frmSetPassword";
            this.Text = "Set your encryption password";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code
    }
}
