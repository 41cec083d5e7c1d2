namespace Pelratec.BasisTransport {
    partial class OptionsForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.groupBoxDeviceSettings = new System.Windows.Forms.GroupBox();
            this.syncFileOptions = new System.Windows.Forms.Panel();
            this.syncDatabaseNameTextBox = new System.Windows.Forms.TextBox();
            this.syncDatabaseLabel = new System.Windows.Forms.Label();
            this.syncDirectoryBrowseButton = new System.Windows.Forms.Button();
            this.syncDirectoryTextBox = new System.Windows.Forms.TextBox();
            this.syncDirectoryLabel = new System.Windows.Forms.Label();
            this.syncDirectoryRadioButton = new System.Windows.Forms.RadioButton();
            this.autoDetectThumbDrvRadioButton = new System.Windows.Forms.RadioButton();
            this.syncFileCheckbox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.groupBoxPDASettings = new System.Windows.Forms.GroupBox();
            this.syncMobileCheckbox = new System.Windows.Forms.CheckBox();
            this.groupBoxAppearanceSettings = new System.Windows.Forms.GroupBox();
            this.minimizeOnStartCheckBox = new System.Windows.Forms.CheckBox();
            this.UserChooseLabel = new System.Windows.Forms.Label();
            this.primaryPanel = new System.Windows.Forms.Panel();
            this.primaryIsChooseRadioButton = new System.Windows.Forms.RadioButton();
            this.primaryIsFileRadioButton = new System.Windows.Forms.RadioButton();
            this.primaryIsPDARadioButton = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.readOnlyLabel = new System.Windows.Forms.Label();
            this.ActiveSyncVersionLabel = new System.Windows.Forms.Label();
            this.groupBoxDeviceSettings.SuspendLayout();
            this.syncFileOptions.SuspendLayout();
            this.groupBoxPDASettings.SuspendLayout();
            this.groupBoxAppearanceSettings.SuspendLayout();
            this.primaryPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxDeviceSettings
            // 
            this.groupBoxDeviceSettings.Controls.Add(this.syncFileOptions);
            this.groupBoxDeviceSettings.Controls.Add(this.syncFileCheckbox);
            this.groupBoxDeviceSettings.Location = new System.Drawing.Point(64, 82);
            this.groupBoxDeviceSettings.Name = "groupBoxDeviceSettings";
            this.groupBoxDeviceSettings.Size = new System.Drawing.Size(490, 170);
            this.groupBoxDeviceSettings.TabIndex = 0;
            this.groupBoxDeviceSettings.TabStop = false;
            // 
            // syncFileOptions
            // 
            this.syncFileOptions.Controls.Add(this.syncDatabaseNameTextBox);
            this.syncFileOptions.Controls.Add(this.syncDatabaseLabel);
            this.syncFileOptions.Controls.Add(this.syncDirectoryBrowseButton);
            this.syncFileOptions.Controls.Add(this.syncDirectoryTextBox);
            this.syncFileOptions.Controls.Add(this.syncDirectoryLabel);
            this.syncFileOptions.Controls.Add(this.syncDirectoryRadioButton);
            this.syncFileOptions.Controls.Add(this.autoDetectThumbDrvRadioButton);
            this.syncFileOptions.Location = new System.Drawing.Point(39, 43);
            this.syncFileOptions.Name = "syncFileOptions";
            this.syncFileOptions.Size = new System.Drawing.Size(445, 121);
            this.syncFileOptions.TabIndex = 8;
            // 
            // syncDatabaseNameTextBox
            // 
            this.syncDatabaseNameTextBox.Location = new System.Drawing.Point(144, 8);
            this.syncDatabaseNameTextBox.Name = "syncDatabaseNameTextBox";
            this.syncDatabaseNameTextBox.Size = new System.Drawing.Size(268, 20);
            this.syncDatabaseNameTextBox.TabIndex = 7;
            this.syncDatabaseNameTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.syncDatabaseNameTextBox_Validating);
            // 
            // syncDatabaseLabel
            // 
            this.syncDatabaseLabel.AutoSize = true;
            this.syncDatabaseLabel.Location = new System.Drawing.Point(7, 12);
            this.syncDatabaseLabel.Name = "syncDatabaseLabel";
            this.syncDatabaseLabel.Size = new System.Drawing.Size(131, 13);
            this.syncDatabaseLabel.TabIndex = 6;
            this.syncDatabaseLabel.Text = "Sync Database Filename: ";
            // 
            // syncDirectoryBrowseButton
            // 
            this.syncDirectoryBrowseButton.AutoSize = true;
            this.syncDirectoryBrowseButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.syncDirectoryBrowseButton.Location = new System.Drawing.Point(418, 87);
            this.syncDirectoryBrowseButton.Name = "syncDirectoryBrowseButton";
            this.syncDirectoryBrowseButton.Size = new System.Drawing.Size(26, 23);
            this.syncDirectoryBrowseButton.TabIndex = 4;
            this.syncDirectoryBrowseButton.Text = "...";
            this.syncDirectoryBrowseButton.UseVisualStyleBackColor = true;
            this.syncDirectoryBrowseButton.Click += new System.EventHandler(this.syncDirectoryBrowseButton_Click);
            // 
            // syncDirectoryTextBox
            // 
            this.syncDirectoryTextBox.Location = new System.Drawing.Point(82, 89);
            this.syncDirectoryTextBox.Name = "syncDirectoryTextBox";
            this.syncDirectoryTextBox.Size = new System.Drawing.Size(330, 20);
            this.syncDirectoryTextBox.TabIndex = 3;
            this.syncDirectoryTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.syncDirectoryTextBox_Validating);
            // 
            // syncDirectoryLabel
            // 
            this.syncDirectoryLabel.AutoSize = true;
            this.syncDirectoryLabel.Location = new System.Drawing.Point(24, 92);
            this.syncDirectoryLabel.Name = "syncDirectoryLabel";
            this.syncDirectoryLabel.Size = new System.Drawing.Size(52, 13);
            this.syncDirectoryLabel.TabIndex = 2;
            this.syncDirectoryLabel.Text = "Directory:";
            // 
            // syncDirectoryRadioButton
            // 
            this.syncDirectoryRadioButton.AutoSize = true;
            this.syncDirectoryRadioButton.Location = new System.Drawing.Point(7, 65);
            this.syncDirectoryRadioButton.Name = "syncDirectoryRadioButton";
            this.syncDirectoryRadioButton.Size = new System.Drawing.Size(216, 17);
            this.syncDirectoryRadioButton.TabIndex = 1;
            this.syncDirectoryRadioButton.TabStop = true;
            this.syncDirectoryRadioButton.Text = "Use Known Directory for Sync Database";
            this.syncDirectoryRadioButton.UseVisualStyleBackColor = true;
            this.syncDirectoryRadioButton.CheckedChanged += new System.EventHandler(this.Option_CheckedChanged);
            // 
            // autoDetectThumbDrvRadioButton
            // 
            this.autoDetectThumbDrvRadioButton.AutoSize = true;
            this.autoDetectThumbDrvRadioButton.Location = new System.Drawing.Point(7, 42);
            this.autoDetectThumbDrvRadioButton.Name = "autoDetectThumbDrvRadioButton";
            this.autoDetectThumbDrvRadioButton.Size = new System.Drawing.Size(302, 17);
            this.autoDetectThumbDrvRadioButton.TabIndex = 0;
            this.autoDetectThumbDrvRadioButton.TabStop = true;
            this.autoDetectThumbDrvRadioButton.Text = "Automatically Detect Sync Database on Removable Media";
            this.autoDetectThumbDrvRadioButton.UseVisualStyleBackColor = true;
            this.autoDetectThumbDrvRadioButton.CheckedChanged += new System.EventHandler(this.Option_CheckedChanged);
            // 
            // syncFileCheckbox
            // 
            this.syncFileCheckbox.AutoSize = true;
            this.syncFileCheckbox.Location = new System.Drawing.Point(6, 19);
            this.syncFileCheckbox.Name = "syncFileCheckbox";
            this.syncFileCheckbox.Size = new System.Drawing.Size(115, 17);
            this.syncFileCheckbox.TabIndex = 5;
            this.syncFileCheckbox.Text = "Sync to file on disk";
            this.syncFileCheckbox.UseVisualStyleBackColor = true;
            this.syncFileCheckbox.CheckedChanged += new System.EventHandler(this.Option_CheckedChanged);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(393, 346);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.CausesValidation = false;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(474, 346);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // groupBoxPDASettings
            // 
            this.groupBoxPDASettings.Controls.Add(this.ActiveSyncVersionLabel);
            this.groupBoxPDASettings.Controls.Add(this.syncMobileCheckbox);
            this.groupBoxPDASettings.Location = new System.Drawing.Point(64, 23);
            this.groupBoxPDASettings.Name = "groupBoxPDASettings";
            this.groupBoxPDASettings.Size = new System.Drawing.Size(493, 53);
            this.groupBoxPDASettings.TabIndex = 1;
            this.groupBoxPDASettings.TabStop = false;
            // 
            // syncMobileCheckbox
            // 
            this.syncMobileCheckbox.AutoSize = true;
            this.syncMobileCheckbox.Location = new System.Drawing.Point(8, 19);
            this.syncMobileCheckbox.Name = "syncMobileCheckbox";
            this.syncMobileCheckbox.Size = new System.Drawing.Size(133, 17);
            this.syncMobileCheckbox.TabIndex = 1;
            this.syncMobileCheckbox.Text = "Sync to Mobile Device";
            this.syncMobileCheckbox.UseVisualStyleBackColor = true;
            this.syncMobileCheckbox.CheckedChanged += new System.EventHandler(this.Option_CheckedChanged);
            // 
            // groupBoxAppearanceSettings
            // 
            this.groupBoxAppearanceSettings.Controls.Add(this.minimizeOnStartCheckBox);
            this.groupBoxAppearanceSettings.Location = new System.Drawing.Point(13, 291);
            this.groupBoxAppearanceSettings.Name = "groupBoxAppearanceSettings";
            this.groupBoxAppearanceSettings.Size = new System.Drawing.Size(541, 49);
            this.groupBoxAppearanceSettings.TabIndex = 2;
            this.groupBoxAppearanceSettings.TabStop = false;
            // 
            // minimizeOnStartCheckBox
            // 
            this.minimizeOnStartCheckBox.AutoSize = true;
            this.minimizeOnStartCheckBox.Location = new System.Drawing.Point(8, 18);
            this.minimizeOnStartCheckBox.Name = "minimizeOnStartCheckBox";
            this.minimizeOnStartCheckBox.Size = new System.Drawing.Size(191, 17);
            this.minimizeOnStartCheckBox.TabIndex = 0;
            this.minimizeOnStartCheckBox.Text = "Minimize to System Tray on Startup";
            this.minimizeOnStartCheckBox.UseVisualStyleBackColor = true;
            // 
            // UserChooseLabel
            // 
            this.UserChooseLabel.AutoSize = true;
            this.UserChooseLabel.Location = new System.Drawing.Point(61, 263);
            this.UserChooseLabel.Name = "UserChooseLabel";
            this.UserChooseLabel.Size = new System.Drawing.Size(427, 13);
            this.UserChooseLabel.TabIndex = 7;
            this.UserChooseLabel.Text = "Allow user to select sync device when both a mobile device and a file on disk are present";
            // 
            // primaryPanel
            // 
            this.primaryPanel.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.primaryPanel.Controls.Add(this.primaryIsChooseRadioButton);
            this.primaryPanel.Controls.Add(this.primaryIsFileRadioButton);
            this.primaryPanel.Controls.Add(this.primaryIsPDARadioButton);
            this.primaryPanel.Location = new System.Drawing.Point(14, 28);
            this.primaryPanel.Name = "primaryPanel";
            this.primaryPanel.Size = new System.Drawing.Size(40, 257);
            this.primaryPanel.TabIndex = 9;
            // 
            // primaryIsChooseRadioButton
            // 
            this.primaryIsChooseRadioButton.AutoSize = true;
            this.primaryIsChooseRadioButton.Location = new System.Drawing.Point(14, 235);
            this.primaryIsChooseRadioButton.Name = "primaryIsChooseRadioButton";
            this.primaryIsChooseRadioButton.Size = new System.Drawing.Size(14, 13);
            this.primaryIsChooseRadioButton.TabIndex = 11;
            this.primaryIsChooseRadioButton.TabStop = true;
            this.primaryIsChooseRadioButton.UseVisualStyleBackColor = true;
            // 
            // primaryIsFileRadioButton
            // 
            this.primaryIsFileRadioButton.AutoSize = true;
            this.primaryIsFileRadioButton.Location = new System.Drawing.Point(14, 73);
            this.primaryIsFileRadioButton.Name = "primaryIsFileRadioButton";
            this.primaryIsFileRadioButton.Size = new System.Drawing.Size(14, 13);
            this.primaryIsFileRadioButton.TabIndex = 10;
            this.primaryIsFileRadioButton.TabStop = true;
            this.primaryIsFileRadioButton.UseVisualStyleBackColor = true;
            // 
            // primaryIsPDARadioButton
            // 
            this.primaryIsPDARadioButton.AutoSize = true;
            this.primaryIsPDARadioButton.Location = new System.Drawing.Point(14, 14);
            this.primaryIsPDARadioButton.Name = "primaryIsPDARadioButton";
            this.primaryIsPDARadioButton.Size = new System.Drawing.Size(14, 13);
            this.primaryIsPDARadioButton.TabIndex = 9;
            this.primaryIsPDARadioButton.TabStop = true;
            this.primaryIsPDARadioButton.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(12, 12);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(48, 13);
            this.label3.TabIndex = 13;
            this.label3.Text = "Primary";
            // 
            // readOnlyLabel
            // 
            this.readOnlyLabel.AutoSize = true;
            this.readOnlyLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.readOnlyLabel.ForeColor = System.Drawing.Color.Red;
            this.readOnlyLabel.Location = new System.Drawing.Point(365, 12);
            this.readOnlyLabel.Name = "readOnlyLabel";
            this.readOnlyLabel.Size = new System.Drawing.Size(192, 13);
            this.readOnlyLabel.TabIndex = 14;
            this.readOnlyLabel.Text = "Read Only - Transfer in Progress";
            this.readOnlyLabel.Visible = false;
            // 
            // ActiveSyncVersionLabel
            // 
            this.ActiveSyncVersionLabel.AutoSize = true;
            this.ActiveSyncVersionLabel.ForeColor = System.Drawing.Color.Silver;
            this.ActiveSyncVersionLabel.Location = new System.Drawing.Point(396, 37);
            this.ActiveSyncVersionLabel.Name = "ActiveSyncVersionLabel";
            this.ActiveSyncVersionLabel.Size = new System.Drawing.Size(69, 13);
            this.ActiveSyncVersionLabel.TabIndex = 15;
            this.ActiveSyncVersionLabel.Text = "Version 1.0.0";
            // 
            // OptionsForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(571, 384);
            this.Controls.Add(this.readOnlyLabel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.primaryPanel);
            this.Controls.Add(this.UserChooseLabel);
            this.Controls.Add(this.groupBoxAppearanceSettings);
            this.Controls.Add(this.groupBoxPDASettings);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.groupBoxDeviceSettings);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Options";
            this.Load += new System.EventHandler(this.OptionsForm_Load);
            this.groupBoxDeviceSettings.ResumeLayout(false);
            this.groupBoxDeviceSettings.PerformLayout();
            this.syncFileOptions.ResumeLayout(false);
            this.syncFileOptions.PerformLayout();
            this.groupBoxPDASettings.ResumeLayout(false);
            this.groupBoxPDASettings.PerformLayout();
            this.groupBoxAppearanceSettings.ResumeLayout(false);
            this.groupBoxAppearanceSettings.PerformLayout();
            this.primaryPanel.ResumeLayout(false);
            this.primaryPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxDeviceSettings;
        private System.Windows.Forms.Button syncDirectoryBrowseButton;
        private System.Windows.Forms.TextBox syncDirectoryTextBox;
        private System.Windows.Forms.Label syncDirectoryLabel;
        private System.Windows.Forms.RadioButton syncDirectoryRadioButton;
        private System.Windows.Forms.RadioButton autoDetectThumbDrvRadioButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.GroupBox groupBoxPDASettings;
        private System.Windows.Forms.GroupBox groupBoxAppearanceSettings;
        private System.Windows.Forms.CheckBox minimizeOnStartCheckBox;
        private System.Windows.Forms.CheckBox syncFileCheckbox;
        private System.Windows.Forms.TextBox syncDatabaseNameTextBox;
        private System.Windows.Forms.Label syncDatabaseLabel;
        private System.Windows.Forms.CheckBox syncMobileCheckbox;
        private System.Windows.Forms.Label UserChooseLabel;
        private System.Windows.Forms.Panel primaryPanel;
        private System.Windows.Forms.RadioButton primaryIsChooseRadioButton;
        private System.Windows.Forms.RadioButton primaryIsFileRadioButton;
        private System.Windows.Forms.RadioButton primaryIsPDARadioButton;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel syncFileOptions;
        private System.Windows.Forms.Label readOnlyLabel;
        private System.Windows.Forms.Label ActiveSyncVersionLabel;
    }
}
