/*
 * Sets the frame every derived window shares: a fixed-border dialog centred on the screen, with no
 * minimise or maximise box, which the user cannot resize.
 */
using System.Windows.Forms;

namespace EncryptionUILibrary
{
    /// <summary>
    /// The wizard's base window, 800x600. Each step adds its controls to panel1, which fills it.
    /// </summary>
    public class frmParent : Form
    {
        protected Panel panel1;

        public frmParent()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(800, 600);
            this.panel1.TabIndex = 0;
            //
            // frmParent
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmParent";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "IXVEVO PC Encryption";
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code
    }
}
