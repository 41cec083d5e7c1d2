/*
 * Runs the options dialog for the sync settings, backed by the shared Configuration instance. Load
 * reloads that configuration and locks every group while TransferInProgress is set. It checks the
 * registry for the mobile sync service and fills the controls. Each checkbox or radio change calls
 * SetEnables, which keeps the primary-target radios in step with the targets that are switched on.
 * OK validates the children, copies the control state into the properties and the configuration,
 * derives the active sync path from the primary choice, saves, and closes with OK even when saving
 * fails.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.IO;

using Microsoft.Win32;

using OpenNETCF.Desktop.Communication;

namespace Pelratec.BasisTransport {
    public partial class OptionsForm : Form {

        /// <summary>
        /// Obtained once in the constructor from Configuration.GetInstance; Load reloads it and OK
        /// writes it back and saves it.
        /// </summary>
        private Configuration m_config;

        public OptionsForm() {
            InitializeComponent();
            m_config = Configuration.GetInstance();
        }

        #region Properties

        public String SyncDatabaseFilename { get; private set; }

        public String SyncDatabaseDirectory { get; private set; }

        public bool DetectRemovableMedia { get; private set; }

        public bool SyncToMobileDevice { get; private set; }

        public bool SyncToFile { get; private set; }

        public int  PrimarySyncOption { get; private set; }

        /// <summary>
        /// Set from the trimmed text boxes on OK and from the configuration on Load; these hold the
        /// file-on-disk target, separate from the active sync settings.
        /// </summary>
        public String FileSyncDatabaseFilename { get; private set; }

        public String FileSyncDatabaseDirectory { get; private set; }

        public bool FileSyncDetectRemovableMedia { get; private set; }


        public bool MinimizeOnStartup { get; private set; }

        /// <summary>
        /// Read only by Load, so the caller must set it before the form is shown; changing it later
        /// has no effect on the controls.
        /// </summary>
        public bool TransferInProgress { get; set; }

        #endregion Properties

        #region Event Handlers

        private void okButton_Click(object sender, EventArgs e) {

            // ValidateChildren raises Validating on the child controls; if any handler cancels,
            // setting DialogResult to None keeps the modal dialog open for correction.
            if (!ValidateChildren()) {
                DialogResult = DialogResult.None;
                return;
            }

            MinimizeOnStartup = minimizeOnStartCheckBox.Checked;
            SyncToFile = syncFileCheckbox.Checked;
            SyncToMobileDevice = syncMobileCheckbox.Checked;

            FileSyncDatabaseDirectory = syncDirectoryTextBox.Text.Trim();
            FileSyncDatabaseFilename = syncDatabaseNameTextBox.Text.Trim();
            FileSyncDetectRemovableMedia = autoDetectThumbDrvRadioButton.Checked;

            // Checked in the order choose, file, then falls through to mobile, so a state with no
            // primary radio checked is stored as mobile.
            if (primaryIsChooseRadioButton.Checked) {
                PrimarySyncOption = Configuration.SYNC_PRIMARY_USER_CHOOSE;
            }
            else if (primaryIsFileRadioButton.Checked) {
                PrimarySyncOption = Configuration.SYNC_PRIMARY_SYNC_FILE;
            }
            else {
                PrimarySyncOption = Configuration.SYNC_PRIMARY_MOBILE;
            }

            m_config.MinimizeOnStartup = MinimizeOnStartup;
            m_config.SyncToMobileDevice = SyncToMobileDevice;
            m_config.SyncToFile = SyncToFile;
            m_config.PrimarySyncOption = PrimarySyncOption;

            m_config.FileSyncPath = FileSyncDatabaseDirectory;
            m_config.FileSyncDatabaseFilename = FileSyncDatabaseFilename;
            m_config.FileSyncDetectRemovableMedia = FileSyncDetectRemovableMedia;

            
            // Copies the chosen primary target into the active Sync settings; a fixed directory is
            // the path, while auto-detect leaves the path to the drive found. User-choose clears
            // them so no single target is preset.
            switch (PrimarySyncOption) {
                case Configuration.SYNC_PRIMARY_SYNC_FILE:
                     m_config.DetectRemovableMedia = FileSyncDetectRemovableMedia;
                     m_config.SyncDatabaseFilename = FileSyncDatabaseFilename;
                     // With auto-detect on, SyncPath is left at whatever it held before, because
                     // the path comes from the removable drive found at sync time.
                     if (!FileSyncDetectRemovableMedia) {
                         m_config.SyncPath = FileSyncDatabaseDirectory;                     
                     }
                    break;
                case Configuration.SYNC_PRIMARY_MOBILE:
                     m_config.DetectRemovableMedia = false;
                     m_config.SyncPath = m_config.MobileSyncPath;
                     m_config.SyncDatabaseFilename = m_config.MobileSyncDatabaseFilename;
                     break;
                case Configuration.SYNC_PRIMARY_USER_CHOOSE:
                default:
                     m_config.DetectRemovableMedia = false;
                     m_config.SyncPath = "";
                     m_config.SyncDatabaseFilename = "";
                     break;
            }

            // A failed save only shows a message; the dialog still returns OK and the in-memory
            // configuration keeps the new values.
            try {
                m_config.Save();
            }
            catch (Exception ) {
                MessageBox.Show( "Unable to save the configuration changes.  Administrator rights are required.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            DialogResult = DialogResult.OK;
        }

        private void OptionsForm_Load(object sender, EventArgs e) {

            // The configuration is reloaded on every Load so the form reflects what was last
            // stored rather than what an earlier dialog left in memory.
            m_config.Load();

            // Disabling the groups and OK while a transfer runs makes the form view-only; Cancel
            // stays enabled so it can still be closed.
            okButton.Enabled = !TransferInProgress;
            this.primaryPanel.Enabled = !TransferInProgress;
            this.groupBoxPDASettings.Enabled = !TransferInProgress;
            this.groupBoxDeviceSettings.Enabled = !TransferInProgress;
            this.groupBoxAppearanceSettings.Enabled = !TransferInProgress;

            this.readOnlyLabel.Visible = TransferInProgress;

            MinimizeOnStartup = m_config.MinimizeOnStartup;
            SyncToMobileDevice = m_config.SyncToMobileDevice;
            SyncToFile = m_config.SyncToFile;
            PrimarySyncOption = m_config.PrimarySyncOption;
            FileSyncDatabaseDirectory = m_config.FileSyncPath;
            FileSyncDatabaseFilename = m_config.FileSyncDatabaseFilename;
            FileSyncDetectRemovableMedia = m_config.FileSyncDetectRemovableMedia;

            syncFileCheckbox.Checked = SyncToFile;
            syncMobileCheckbox.Checked = SyncToMobileDevice;

            Version syncVersion;
            // If the service is missing, the primary option is forced to file and mobile sync is
            // turned off; these overrides reach the configuration only if the user presses OK.
            if (isActiveSyncInstalled(out syncVersion)) {
                ActiveSyncVersionLabel.Visible = true;
                ActiveSyncVersionLabel.Text = String.Format("Version {0}", syncVersion.ToString());
                syncMobileCheckbox.Enabled = true;
            }
            else {
                ActiveSyncVersionLabel.Text = "Unavailable";
                PrimarySyncOption = Configuration.SYNC_PRIMARY_SYNC_FILE;
                SyncToMobileDevice = false;
                syncMobileCheckbox.Enabled = false;
                syncMobileCheckbox.Checked = false;
            }

            // A stored value that matches none of the three constants leaves no primary radio
            // checked; SetEnables may then check one if only one target is on.
            switch (PrimarySyncOption) {
                case Configuration.SYNC_PRIMARY_SYNC_FILE:
                    primaryIsFileRadioButton.Checked = true;
                    break;
                case Configuration.SYNC_PRIMARY_MOBILE:
                    primaryIsPDARadioButton.Checked = true;
                    break;
                case Configuration.SYNC_PRIMARY_USER_CHOOSE:
                     primaryIsChooseRadioButton.Checked = true;
                     break;
            }
            

            if (FileSyncDetectRemovableMedia) {
                autoDetectThumbDrvRadioButton.Checked = true;
            }
            else {
                syncDirectoryRadioButton.Checked = true;
            }

            syncDatabaseNameTextBox.Text = FileSyncDatabaseFilename;
            syncDirectoryTextBox.Text = FileSyncDatabaseDirectory;
            minimizeOnStartCheckBox.Checked = MinimizeOnStartup;       

            // Setting Checked above already raises CheckedChanged and SetEnables for each change;
            // this final call covers the case where no value changed and no event fired.
            SetEnables();
        }

        /// <summary>
        /// Enables controls from the two target checkboxes. With neither checked the primary panel
        /// is disabled. With only mobile, the PDA radio is forced on. With only file, the file
        /// radio is forced on. With both, the user-choose radio is enabled and the current primary
        /// is kept.
        /// </summary>
        private void SetEnables() {
            // Handle sync to file enables
            syncFileCheckbox.Enabled = true;

            if (syncFileCheckbox.Checked) {
                syncFileOptions.Enabled = true;
                // Under auto-detect the directory box is disabled, which also makes
                // syncDirectoryTextBox_Validating skip its checks.
                syncDirectoryBrowseButton.Enabled = !autoDetectThumbDrvRadioButton.Checked;
                syncDirectoryTextBox.Enabled = !autoDetectThumbDrvRadioButton.Checked;

                primaryIsFileRadioButton.Enabled = true;
            }
            else {
                // Disabling the panel makes its child controls report Enabled as false, so the
                // directory validation is skipped when file sync is off.
                syncFileOptions.Enabled = false;
                primaryIsFileRadioButton.Enabled = false;
            }


            // Handle sync to mobile device enables
            primaryIsPDARadioButton.Enabled = syncMobileCheckbox.Checked;

            // Handle primary panel enables for each of the choices.
            if (!syncMobileCheckbox.Checked && !syncFileCheckbox.Checked) {
                primaryPanel.Enabled = false;
                UserChooseLabel.Enabled = false;
            }
            else if ((syncMobileCheckbox.Checked) && (!syncFileCheckbox.Checked)) {
                primaryPanel.Enabled = true;
                primaryIsPDARadioButton.Checked = true;
                primaryIsChooseRadioButton.Enabled = false;
                UserChooseLabel.Enabled = false;
            }
            else if ((!syncMobileCheckbox.Checked) && (syncFileCheckbox.Checked)) {
                primaryPanel.Enabled = true;
                primaryIsFileRadioButton.Checked = true;
                primaryIsChooseRadioButton.Enabled = false;
                UserChooseLabel.Enabled = false;
            }
            else {
                primaryPanel.Enabled = true;
                primaryIsChooseRadioButton.Enabled = true;
                UserChooseLabel.Enabled = true;
            }

        }

        /// <summary>
        /// Shared by both target checkboxes and both file-location radios, so every change
        /// recomputes all enables.
        /// </summary>
        private void Option_CheckedChanged(object sender, EventArgs e) {
            SetEnables();
        }

        /// <summary>
        /// Rejects slashes and colons so the value stays a bare file name inside the chosen
        /// directory; an empty name passes this check.
        /// </summary>
        private void syncDatabaseNameTextBox_Validating(object sender, CancelEventArgs e) {
            String filename = syncDatabaseNameTextBox.Text;
            if ((filename.Contains('/')) ||
                (filename.Contains('\\')) ||
                (filename.Contains(':'))) {
                MessageBox.Show(this, "Database filename must not contain /, \\, or :", "Invalid database filename", MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The current text is used as the starting folder only when it is not blank; the text box
        /// changes only if the user confirms with OK.
        /// </summary>
        private void syncDirectoryBrowseButton_Click(object sender, EventArgs e) {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            String currentPath = syncDirectoryTextBox.Text;
            if (currentPath.Trim().Length > 0) {
                fbd.SelectedPath = currentPath;
            }

            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                syncDirectoryTextBox.Text = fbd.SelectedPath;
            }
            fbd.Dispose();
        }

        private void syncDirectoryTextBox_Validating(object sender, CancelEventArgs e) {

            // Returns without checking when the box is disabled, so auto-detect mode or file sync
            // being off never blocks OK.
            if (syncDirectoryTextBox.Enabled) {

                String path = syncDirectoryTextBox.Text.Trim();

                if (path.Length == 0) {
                    e.Cancel = true;
                    MessageBox.Show(this, "Database sync path cannot be empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }


                // Cancel is set first so that answering No, or a failed create, keeps the dialog
                // open; only a successful CreateDirectory clears it.
                if (!Directory.Exists(path)) {
                    e.Cancel = true;
                    DialogResult result = MessageBox.Show(this, "Database sync path does not exist.  Would you like to create it?", "Non-existent Path", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes) {
                        try {
                            Directory.CreateDirectory(path);
                            e.Cancel = false;
                        }
                        catch (Exception ) {
                            MessageBox.Show(this, "Path could not be created.  You must specify another path.", "Error Creating Path", MessageBoxButtons.OK, MessageBoxIcon.Error);          
                        }
                    }
                }
            }
        }

        #endregion Event Handlers

        /// <summary>
        /// Reads the version from the registry under HKLM. A missing key gives false and a null
        /// version. Missing values default to 0, so MajorVersion 4, MinorVersion 5 with no
        /// BuildNumber yields version 4.5.0.
        /// </summary>
        private bool isActiveSyncInstalled(out Version syncVersion) {
            using (RegistryKey asKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows CE Services")) {
                
                if (asKey == null) {
                    syncVersion = null;
                    return false;
                }
                int majorVersion = (int)asKey.GetValue("MajorVersion", 0);
                int minorVersion = (int)asKey.GetValue("MinorVersion", 0);
                int build = (int)asKey.GetValue("BuildNumber", 0);
                syncVersion = new Version(majorVersion, minorVersion, build);
            }
            return true;
        }
    }
}
