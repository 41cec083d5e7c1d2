/*
 * Asks the user to pick a sync source and closes on the first button clicked; the caller reads
 * isMobileSelected afterwards. The removable-media and file-on-disk buttons sit at the same spot,
 * and the constructor hides one of them. Both share the handler that records a non-mobile choice.
 */
using System.Windows.Forms;

namespace Pelratec.BasisTransport
{
    public class SelectSourceForm : Form
    {
        public bool isMobileSelected { get; private set; }

        private void InitializeComponent()
        {
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.removableMediaButton = new System.Windows.Forms.Button();
            this.directoryButton = new System.Windows.Forms.Button();
            this.mobileButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBox2
            // 
            this.textBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox2.Location = new System.Drawing.Point(13, 12);
            this.textBox2.Multiline = true;
            this.textBox2.Name = "textBox2";
            this.textBox2.ReadOnly = true;
            this.textBox2.Size = new System.Drawing.Size(217, 20);
            this.textBox2.TabIndex = 7;
            this.textBox2.Text = "Please select a sync option:";
            // 
            // removableMediaButton
            // 
            this.removableMediaButton.Image = global::Pelratec.BasisTransport.Properties.Resources.Sync_0;
            this.removableMediaButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.removableMediaButton.Location = new System.Drawing.Point(34, 81);
            this.removableMediaButton.Name = "removableMediaButton";
            this.removableMediaButton.Size = new System.Drawing.Size(124, 26);
            this.removableMediaButton.TabIndex = 8;
            this.removableMediaButton.Text = "      Removable Media";
            this.removableMediaButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.removableMediaButton.UseVisualStyleBackColor = true;
            this.removableMediaButton.Click += new System.EventHandler(this.directoryButton_Click);
            // 
            // directoryButton
            // 
            this.directoryButton.Image = global::Pelratec.BasisTransport.Properties.Resources.Folder;
            this.directoryButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.directoryButton.Location = new System.Drawing.Point(34, 81);
            this.directoryButton.Name = "directoryButton";
            this.directoryButton.Size = new System.Drawing.Size(124, 26);
            this.directoryButton.TabIndex = 1;
            this.directoryButton.Text = "      File on Disk";
            this.directoryButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.directoryButton.UseVisualStyleBackColor = true;
            this.directoryButton.Click += new System.EventHandler(this.directoryButton_Click);
            // 
            // mobileButton
            // 
            this.mobileButton.Image = global::Pelratec.BasisTransport.Properties.Resources.Mobile;
            this.mobileButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.mobileButton.Location = new System.Drawing.Point(33, 49);
            this.mobileButton.Name = "mobileButton";
            this.mobileButton.Size = new System.Drawing.Size(124, 26);
            this.mobileButton.TabIndex = 0;
            this.mobileButton.Text = "     Mobile Device";
            this.mobileButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.mobileButton.UseVisualStyleBackColor = true;
            this.mobileButton.Click += new System.EventHandler(this.mobileButton_Click);
            // 
            // SelectSourceForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(193, 127);
            this.ControlBox = false;
            this.Controls.Add(this.removableMediaButton);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.directoryButton);
            this.Controls.Add(this.mobileButton);
            this.Name = "SelectSourceForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "BEST Transport";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public SelectSourceForm(bool isAutoDetect)
        {
            InitializeComponent();
            // With autodetection on, the removable-media option is shown, otherwise the
            // file-on-disk option.
            if (isAutoDetect)
            {
                this.directoryButton.Visible = false;
            }
            else
            {
                this.removableMediaButton.Visible = false;
            }
        }

        private void mobileButton_Click(object sender, System.EventArgs e)
        {
            this.isMobileSelected = true;
            this.Close();
        }

        private void directoryButton_Click(object sender, System.EventArgs e)
        {
            this.isMobileSelected = false;
            this.Close();
        }
        private Button mobileButton;
        private Button directoryButton;
        private TextBox textBox2;
        private Button removableMediaButton;
        private System.ComponentModel.IContainer components;
    }
}
