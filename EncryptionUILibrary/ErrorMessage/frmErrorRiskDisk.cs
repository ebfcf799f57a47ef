using System;
using System.Windows.Forms;

namespace EncryptionUILibrary.ErrorMessage
{
    /// <summary>
    /// SMART predicts a failure of the drive RiskDriveLetter (return code 105). Its Cancel button
    /// asks for more information, and the caller then opens the SmartFailure page.
    /// </summary>
    public class frmErrorRiskDisk : frmMessage
    {
        private Button btnMoreInformation;

        public frmErrorRiskDisk()
        {
            InitializeComponent();
        }

        public string RiskDriveLetter { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            this.lblText.Text = "The hard drive " + RiskDriveLetter + ": is at risk of failure: its SMART data predicts a failure. PC Encryption cannot be installed on it. Back up your data and contact the Help Desk.";
            base.OnLoad(e);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.btnMoreInformation = AddButton("More information", System.Windows.Forms.DialogResult.Cancel);
            this.CancelButton = this.btnMoreInformation;
            this.Name = "frmErrorRiskDisk";
            this.Text = "Hard drive at risk";
        }

        #endregion Windows Form Designer generated code
    }
}
