/*
 * Gives derived windows a message label docked at the top and a button row docked at the bottom.
 * The row flows right to left, so btnOK, added first, sits rightmost. Derived windows call
 * AddButton from their own InitializeComponent, which runs after this one.
 */
using System.Windows.Forms;

namespace EncryptionUILibrary
{
    /// <summary>
    /// The base of the wrapper's message windows: the message in lblText, and a row of buttons at
    /// the bottom that starts with btnOK (AcceptButton, and CancelButton until a window adds its own).
    /// </summary>
    public class frmMessage : frmParent
    {
        protected Label lblText;
        protected FlowLayoutPanel pnlButtons;
        protected Button btnOK;

        public frmMessage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds a button to the row, left of the ones before it.
        /// </summary>
        protected Button AddButton(string text, DialogResult result)
        {
            Button button = new Button();
            button.AutoSize = true;
            button.MinimumSize = new System.Drawing.Size(90, 28);
            button.Name = "btn" + text.Replace(" ", "");
            button.Text = text;
            button.DialogResult = result;
            button.TabIndex = this.pnlButtons.Controls.Count;
            this.pnlButtons.Controls.Add(button);
            return button;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Runs after frmParent's, so this 480x220 size replaces the parent's 800x600. A derived
        /// window that wants the full size sets it again in its own InitializeComponent.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblText = new System.Windows.Forms.Label();
            this.pnlButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.Controls.Add(this.lblText);
            this.panel1.Controls.Add(this.pnlButtons);
            //
            // lblText
            //
            this.lblText.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblText.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblText.Name = "lblText";
            this.lblText.Padding = new System.Windows.Forms.Padding(20, 20, 20, 0);
            this.lblText.Size = new System.Drawing.Size(480, 110);
            //
            // pnlButtons
            //
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Padding = new System.Windows.Forms.Padding(8);
            this.pnlButtons.Size = new System.Drawing.Size(480, 48);
            this.pnlButtons.TabIndex = 10;
            //
            // btnOK
            //
            this.btnOK = AddButton("OK", System.Windows.Forms.DialogResult.OK);
            //
            // frmMessage
            //
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(480, 220);
            this.Name = "frmMessage";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code
    }
}
