/*
 * Fixed-text error window for 64-bit Windows XP. Everything is set once in InitializeComponent,
 * and the message tells the user that the installation will exit.
 */
namespace EncryptionUILibrary.ErrorMessage
{
    /// <summary>
    /// A 64-bit Windows older than Vista was found (return code 101).
    /// </summary>
    public class frmErrorNotSupport64XP : frmMessage
    {
        public frmErrorNotSupport64XP()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblText.Text = "PC Encryption does not support 64-bit Windows XP. The installation will exit.";
            this.Name = "frmErrorNotSupport64XP";
            this.Text = "Windows XP 64-bit not supported";
        }

        #endregion Windows Form Designer generated code
    }
}
