/*
 * Error window that names the other installed disk encryption product through OtherSolution.
 */
using System;

namespace EncryptionUILibrary.ErrorMessage
{
    /// <summary>
    /// Another disk encryption product is installed (return code 104); OtherSolution names it.
    /// </summary>
    public class frmErrorOtherEncryptionSolution : frmMessage
    {
        public frmErrorOtherEncryptionSolution()
        {
            InitializeComponent();
        }

        public string OtherSolution { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            // OtherSolution can only be assigned after the constructor has run, so it must be set
            // before the window is shown. A null value leaves the product name blank.
            this.lblText.Text = "Another disk encryption product is installed on this PC: " + OtherSolution + ". Uninstall it, then start the installation of PC Encryption again.";
            base.OnLoad(e);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.Name = "frmErrorOtherEncryptionSolution";
            this.Text = "Other disk encryption found";
        }

        #endregion Windows Form Designer generated code
    }
}
