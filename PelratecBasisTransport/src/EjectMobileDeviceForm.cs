using System.Windows.Forms;

namespace Pelratec.BasisTransport
{
    /// <summary>
    /// Shown when the mobile device was unplugged while it held data not yet written back to it.
    /// Reconnecting the device closes it with OK, so the data stays pending; Discard returns Cancel.
    /// </summary>
    public class EjectMobileDeviceForm : Form
    {
        /// <summary>
        /// ControlBox is off and Discard is the only button, so the dialog ends only through
        /// Discard (Cancel) or MobileDeviceReconnected (OK).
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.discardButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox
            // 
            this.pictureBox.Image = global::Pelratec.BasisTransport.Properties.Resources.Mobile;
            this.pictureBox.Location = new System.Drawing.Point(12, 12);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(48, 48);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox.TabIndex = 2;
            this.pictureBox.TabStop = false;
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox1.Location = new System.Drawing.Point(72, 12);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(300, 80);
            this.textBox1.TabIndex = 1;
            this.textBox1.Text = "The Mobile Device was disconnected before its new data was written back to it.\r\n\r\nReconnect the Mobile Device to eject it, or discard the new data.";
            // 
            // discardButton
            // 
            this.discardButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.discardButton.Image = global::Pelratec.BasisTransport.Properties.Resources.trash;
            this.discardButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.discardButton.Location = new System.Drawing.Point(222, 100);
            this.discardButton.Name = "discardButton";
            this.discardButton.Size = new System.Drawing.Size(150, 26);
            this.discardButton.TabIndex = 0;
            this.discardButton.Text = "      Discard new data";
            this.discardButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.discardButton.UseVisualStyleBackColor = true;
            // 
            // EjectMobileDeviceForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 138);
            this.ControlBox = false;
            this.Controls.Add(this.discardButton);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.pictureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EjectMobileDeviceForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BEST Transport";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public EjectMobileDeviceForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called from the ActiveSync thread; the form is closed on its own thread.
        /// </summary>
        public void MobileDeviceReconnected()
        {
            // BeginInvoke throws when there is no window handle, so a reconnect before the
            // dialog's window exists is ignored. Setting DialogResult ends ShowDialog.
            if (this.IsHandleCreated)
            {
                this.BeginInvoke(new MethodInvoker(delegate { this.DialogResult = DialogResult.OK; }));
            }
        }

        private PictureBox pictureBox;
        private TextBox textBox1;
        private Button discardButton;
        private System.ComponentModel.IContainer components;
    }
}
