/*
 * Fixed-text error window for a compressed drive C:. The constructor's InitializeComponent sets
 * its message, title and name, and the class adds no button of its own.
 */
namespace EncryptionUILibrary.ErrorMessage
{
    /// <summary>
    /// Drive C: is compressed (return code 102).
    /// </summary>
    public class frmErrorCompressedHardDrive : frmMessage
    {
        public frmErrorCompressedHardDrive()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblText.Text = "Drive C: is compressed, and PC Encryption cannot encrypt a compressed drive. Uncompress drive C: and start the installation again.";
            this.Name = "frmErrorCompressedHardDrive";
            this.Text = "Drive C: is compressed";
        }

        #endregion Windows Form Designer generated code
    }
}
