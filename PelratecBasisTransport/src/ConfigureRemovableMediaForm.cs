/*
 * Lists every drive that is removable and ready, with its size, label, file system, and whether
 * the sync tag file named by the configuration is in its root. The configure and deconfigure
 * handlers create or delete that file on each selected drive. Each then rebuilds the list,
 * reselects the same positions, and sets the named device-refresh event. The list box items and
 * m_drives are filled together, so item i always describes m_drives[i].
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Security.AccessControl;
using System.Threading;
using System.Windows.Forms;

namespace Pelratec.BasisTransport
{
    public class ConfigureRemovableMediaForm : Form
    {
        /// <summary>
        /// The Global prefix puts the event in the machine-wide kernel namespace, so it can be
        /// opened across sessions. This form only opens it and never creates it.
        /// </summary>
        public static readonly string EVENT_DEVICE_REFRESH_NAME = "Global\\BATRANS_DEVICE_REFRESH_EVENT";

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.mediaListBox = new System.Windows.Forms.ListBox();
            this.selectAllButton = new System.Windows.Forms.Button();
            this.refreshButton = new System.Windows.Forms.Button();
            this.selectNoneButton = new System.Windows.Forms.Button();
            this.deconfigureButton = new System.Windows.Forms.Button();
            this.configureButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.mediaListBox);
            this.groupBox1.Controls.Add(this.selectAllButton);
            this.groupBox1.Controls.Add(this.refreshButton);
            this.groupBox1.Controls.Add(this.selectNoneButton);
            this.groupBox1.Controls.Add(this.deconfigureButton);
            this.groupBox1.Controls.Add(this.configureButton);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(486, 234);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // mediaListBox
            // 
            this.mediaListBox.FormattingEnabled = true;
            this.mediaListBox.Location = new System.Drawing.Point(214, 19);
            this.mediaListBox.Name = "mediaListBox";
            this.mediaListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.mediaListBox.Size = new System.Drawing.Size(266, 199);
            this.mediaListBox.TabIndex = 5;
            this.mediaListBox.SelectedIndexChanged += new System.EventHandler(this.mediaListBox_SelectedIndexChanged);
            // 
            // selectAllButton
            // 
            this.selectAllButton.Location = new System.Drawing.Point(6, 193);
            this.selectAllButton.Name = "selectAllButton";
            this.selectAllButton.Size = new System.Drawing.Size(202, 23);
            this.selectAllButton.TabIndex = 4;
            this.selectAllButton.Text = "Select All";
            this.selectAllButton.UseVisualStyleBackColor = true;
            this.selectAllButton.Click += new System.EventHandler(this.selectAllButton_Click);
            // 
            // refreshButton
            // 
            this.refreshButton.Location = new System.Drawing.Point(6, 19);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(202, 23);
            this.refreshButton.TabIndex = 0;
            this.refreshButton.Text = "Refresh";
            this.refreshButton.UseVisualStyleBackColor = true;
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            // 
            // selectNoneButton
            // 
            this.selectNoneButton.Location = new System.Drawing.Point(6, 164);
            this.selectNoneButton.Name = "selectNoneButton";
            this.selectNoneButton.Size = new System.Drawing.Size(202, 23);
            this.selectNoneButton.TabIndex = 3;
            this.selectNoneButton.Text = "Select None";
            this.selectNoneButton.UseVisualStyleBackColor = true;
            this.selectNoneButton.Click += new System.EventHandler(this.selectNoneButton_Click);
            // 
            // deconfigureButton
            // 
            this.deconfigureButton.Enabled = false;
            this.deconfigureButton.Location = new System.Drawing.Point(6, 106);
            this.deconfigureButton.Name = "deconfigureButton";
            this.deconfigureButton.Size = new System.Drawing.Size(202, 23);
            this.deconfigureButton.TabIndex = 2;
            this.deconfigureButton.Text = "Deconfigure Selected";
            this.deconfigureButton.UseVisualStyleBackColor = true;
            this.deconfigureButton.Click += new System.EventHandler(this.deconfigureButton_Click);
            // 
            // configureButton
            // 
            this.configureButton.Enabled = false;
            this.configureButton.Location = new System.Drawing.Point(6, 77);
            this.configureButton.Name = "configureButton";
            this.configureButton.Size = new System.Drawing.Size(202, 23);
            this.configureButton.TabIndex = 1;
            this.configureButton.Text = "Configure Selected For Autodetection";
            this.configureButton.UseVisualStyleBackColor = true;
            this.configureButton.Click += new System.EventHandler(this.configureButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Location = new System.Drawing.Point(417, 252);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 1;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // ConfigureRemovableMediaForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(510, 286);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigureRemovableMediaForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Configure Removable Media";
            this.Load += new System.EventHandler(this.ConfigureRemovableMediaForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Parallel to mediaListBox.Items and rebuilt with it. The click handlers map a selected
        /// index straight into this list.
        /// </summary>
        private List<DriveInfo> m_drives = new List<DriveInfo>();

        /// <summary>
        /// Supplies SyncTagFilename, the file whose presence in a drive root marks that drive as
        /// detectable.
        /// </summary>
        private Configuration m_config;

        public ConfigureRemovableMediaForm()
        {
            InitializeComponent();
            m_config = Configuration.GetInstance();
        }

        private void ConfigureRemovableMediaForm_Load(object sender, EventArgs e)
        {
            this.RefreshDriveList();
        }

        public void RefreshDriveList()
        {
            // Selection, items and m_drives are all cleared together, so the parallel indices
            // cannot drift apart.
            this.mediaListBox.SelectedIndices.Clear();
            this.mediaListBox.Items.Clear();
            this.m_drives.Clear();

            string filename = m_config.SyncTagFilename;

            // Get every reported drive
            foreach (DriveInfo drive in System.IO.DriveInfo.GetDrives())
            {
                // We only want ones which are Removable and Ready
                if (drive.DriveType == DriveType.Removable && drive.IsReady)
                {
                    // Buffer up the TotalSize
                    long available = drive.TotalSize / 1024;

                    // Units step from KB to MB, GB and TB, with integer division by a further 1024
                    // while the value exceeds 1024. An 8,000,000,000-byte drive gives 7,812,500 KB,
                    // then 7629 MB, so it shows 7 GB.
                    long displayDenom = 1024;

                    // 1 stands for KB, because available already holds TotalSize divided by 1024.
                    // The loop stops at 4 (TB).
                    int decimalPlaceCount = 1;

                    // Check to see just how many decimal places we need to shift to show the number
                    while (decimalPlaceCount < 4 && available > 1024)
                    {
                        // available is recomputed from TotalSize each time rather than from the
                        // previous quotient, so integer truncation happens only once per step.
                        displayDenom *= 1024;
                        decimalPlaceCount += 1;
                        available = drive.TotalSize / displayDenom;
                    }

                    // Our appropriate units, falls back to bytes
                    string sdecimal;
                    // Maps the step count to its unit suffix: 1 KB, 2 MB, 3 GB, 4 TB.
                    switch (decimalPlaceCount)
                    {
                        case 1:
                            sdecimal = "KB";
                            break;
                        case 2:
                            sdecimal = "MB";
                            break;
                        case 3:
                            sdecimal = "GB";
                            break;
                        case 4:
                            sdecimal = "TB";
                            break;
                        default:
                            sdecimal = "B";
                            break;
                    }

                    // See if the Sync Tag File is in the root directory of
                    // the drive for display in the listing.  Helps people to
                    // see which drives are configured and which aren't
                    string targetId = "";
                    // Joins the drive's root path with the tag filename, for example the root E:\
                    // plus the filename.
                    string syncTagPath = Path.Combine(drive.RootDirectory.ToString(), filename);
                    if (File.Exists(syncTagPath))
                    {
                        targetId = "{DETECTABLE}";
                    }

                    string label = "Removable Disk";
                    // An empty volume label falls back to the generic name.
                    if (drive.VolumeLabel.Length > 0)
                    {
                        label = drive.VolumeLabel;
                    }

                    // Prepare the output string with the calculated size
                    string outStr = String.Format("{0} ({1}) {2} {3} [{4}] {5}",
                                                    drive.RootDirectory.Name,
                                                    label,
                                                    available,
                                                    sdecimal,
                                                    drive.DriveFormat,
                                                    targetId);

                    // The item and its DriveInfo are added together to keep the indices aligned.
                    this.mediaListBox.Items.Add(outStr);
                    this.m_drives.Add(drive);
                }
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            // Any exception from the rebuild is swallowed, which can leave the list only partly
            // filled. The wait cursor is reset either way.
            try
            {
                this.RefreshDriveList();
            }
            catch (Exception)
            {
            }
            this.Cursor = Cursors.Default;
        }

        private void selectNoneButton_Click(object sender, EventArgs e)
        {
            this.mediaListBox.SelectedItems.Clear();
        }

        private void selectAllButton_Click(object sender, EventArgs e)
        {
            // Clears first, then adds every index. In MultiSimple mode each Add extends the
            // selection rather than replacing it.
            this.mediaListBox.SelectedIndices.Clear();
            for (int i = 0; i < this.mediaListBox.Items.Count; i++)
            {
                this.mediaListBox.SelectedIndices.Add(i);
            }
        }

        private void configureButton_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            string filename = m_config.SyncTagFilename;

            List<int> selectedIndices = new List<int>();

            // Selected indices are saved before the loop, because RefreshDriveList later clears
            // the selection and the items.
            for (int i = 0; i < this.mediaListBox.SelectedIndices.Count; i++)
            {
                int selectedIndex = this.mediaListBox.SelectedIndices[i];
                DriveInfo drive = this.m_drives[selectedIndex];

                selectedIndices.Add(selectedIndex);

                // The drive is checked again because it may have been removed since the list was
                // built.
                if (drive.IsReady)
                {
                    string syncTagPath = Path.Combine(drive.RootDirectory.ToString(), filename);
                    if (!File.Exists(syncTagPath))
                    {
                        try
                        {
                            // File.Create returns an open stream. It is closed before
                            // SetAttributes so the empty tag file is no longer held open.
                            // SetAttributes then sets Hidden as its only attribute.
                            FileStream tagFile = File.Create(syncTagPath);
                            tagFile.Close();
                            File.SetAttributes(syncTagPath, FileAttributes.Hidden);
                        }
                        catch (Exception)
                        {
                            // The cursor goes back to normal while the error box is shown. The
                            // loop then carries on with the remaining selected drives.
                            this.Cursor = Cursors.Default;
                            string msg = String.Format("Unable to create the required files at {0}", drive.RootDirectory);
                            MessageBox.Show(this, msg, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            this.Cursor = Cursors.WaitCursor;
                        }
                    }
                }
            }

            // The rebuilt list shows the new DETECTABLE marker for drives that now hold the tag
            // file.
            this.RefreshDriveList();

            // A drive removed meanwhile can leave a saved index past the end of the new list.
            for (int i = 0; i < selectedIndices.Count; i++)
            {
                if (selectedIndices[i] < this.mediaListBox.Items.Count)
                {
                    this.mediaListBox.SelectedIndices.Add(selectedIndices[i]);
                }
            }

            // Drive Status changed, send a ping
            try
            {
                // OpenExisting throws WaitHandleCannotBeOpenedException when no process has
                // created the event. That case is ignored, so configuring still works when nothing
                // is listening.
                EventWaitHandle refreshEvent = EventWaitHandle.OpenExisting(EVENT_DEVICE_REFRESH_NAME, EventWaitHandleRights.FullControl);
                refreshEvent.Set();
                refreshEvent.Close();
            }
            catch (WaitHandleCannotBeOpenedException)
            {
            }

            this.Cursor = Cursors.Default;
        }

        private void deconfigureButton_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            string filename = m_config.SyncTagFilename;

            List<int> selectedIndices = new List<int>();

            for (int i = 0; i < this.mediaListBox.SelectedIndices.Count; i++)
            {
                int selectedIndex = this.mediaListBox.SelectedIndices[i];
                DriveInfo drive = this.m_drives[selectedIndex];

                selectedIndices.Add(selectedIndex);

                // Skips drives that are no longer ready. Only an existing tag file is deleted.
                if (drive.IsReady)
                {
                    string syncTagPath = Path.Combine(drive.RootDirectory.ToString(), filename);
                    if (File.Exists(syncTagPath))
                    {
                        try
                        {
                            File.Delete(syncTagPath);
                        }
                        catch (Exception)
                        {
                            this.Cursor = Cursors.Default;
                            // A failed delete is reported and the loop continues with the other
                            // drives.
                            string msg = String.Format("Unable to remove the required files from {0}", drive.RootDirectory.Name);
                            MessageBox.Show(this, msg, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            this.Cursor = Cursors.WaitCursor;
                        }
                    }
                }
            }

            this.RefreshDriveList();

            // A drive removed meanwhile can leave a saved index past the end of the new list.
            for (int i = 0; i < selectedIndices.Count; i++)
            {
                if (selectedIndices[i] < this.mediaListBox.Items.Count)
                {
                    this.mediaListBox.SelectedIndices.Add(selectedIndices[i]);
                }
            }

            // Drive Status changed, send a ping
            try
            {
                // Same signal as after configuring: the event is opened, set once and closed
                // again.
                EventWaitHandle refreshEvent = EventWaitHandle.OpenExisting(EVENT_DEVICE_REFRESH_NAME, EventWaitHandleRights.FullControl);
                refreshEvent.Set();
                refreshEvent.Close();
            }
            catch (WaitHandleCannotBeOpenedException)
            {
            }

            this.Cursor = Cursors.Default;
        }

        private void mediaListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Configure and deconfigure start disabled in the designer. They become usable only
            // while at least one drive is selected.
            bool enableControls = this.mediaListBox.SelectedIndices.Count > 0;
            this.configureButton.Enabled = enableControls;
            this.deconfigureButton.Enabled = enableControls;
        }

        private System.ComponentModel.IContainer components;
        private GroupBox groupBox1;
        private Button selectNoneButton;
        private Button deconfigureButton;
        private Button configureButton;
        private Button closeButton;
        private Button refreshButton;
        private Button selectAllButton;
        private ListBox mediaListBox;
    }
}
