/*
 * Runs the tray window and its dialogs under Mono and checks what they show and what they write to
 * the shared configuration file. Most tests start from FixedPathConfig, which clears the saved
 * settings and points file sync at one folder with removable-media detection off; they then start
 * a Tray and reach controls by reflection on the UI thread. Dialogs open either through ClickLater
 * from the running window or through Tray.Modal on a thread of their own, and are answered by
 * setting DialogResult. Assertions mostly wait on visible state, such as a label's text or the
 * file's contents, because the tray updates on its own threads.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Pelratec.BasisTransport;
using Xunit;

namespace BasisTransport.Tests
{
    /// <summary>
    /// Holds no instance state: every test builds its setup through the static helpers and Tray.
    /// </summary>
    public class TrayTests
    {
        /// <summary>
        /// Returns a new empty folder under the temp path, unique to each call.
        /// </summary>
        private static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "tray-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// File sync to a fixed folder that exists.
        /// </summary>
        private static Configuration FixedPathConfig(string folder)
        {
            // FreshConfig writes the default file at once (the first test checks this), so the
            // file's folder must exist before it runs.
            Directory.CreateDirectory(Path.GetDirectoryName(Configuration.ConfigPathAndFile));
            Configuration config = Tray.FreshConfig();
            // With detection off, the tray treats FileSyncPath as one fixed folder, which the
            // status bar shows as Fixed Path.
            config.FileSyncDetectRemovableMedia = false;
            config.FileSyncPath = folder;
            config.Save();
            return config;
        }

        [Fact]
        public void Start_ShowsTheMainWindow_AndWritesTheDefaultConfiguration()
        {
            // FreshConfig alone writes the file, before any window exists.
            Tray.FreshConfig();
            Assert.True(File.Exists(Configuration.ConfigPathAndFile));

            using (Tray tray = new Tray())
            {
                Assert.True(tray.OnUi(() => tray.Form.Visible));
                Assert.Equal("BEST Transport Tray", tray.Form.Text);
                // The defaults: file sync on, mobile sync off, disk file primary and not
                // minimized. The file target points at the application data folder with detection
                // 1.
                Assert.Contains("fileSyncEnabled=\"true\" mobileSyncEnabled=\"false\" primarySyncOption=\"DiskFile\" minimizeOnStartup=\"false\"", Tray.ConfigFileText);
                Assert.Contains("<fileSync path=\"" + Configuration.AppDataPath + "\" databaseFilename=\"BESTOfflineSeries.sdf\" detectRemovableMedia=\"1\"", Tray.ConfigFileText);

            }
        }

        [Fact]
        public void DiskTarget_FixedPathIsActivated_AndClearedWhenTheFolderGoes()
        {
            string folder = NewFolder();
            FixedPathConfig(folder);

            using (Tray tray = new Tray())
            {
                // Ready means the fixed folder exists and has been made the active sync target.
                Tray.WaitFor(() => tray.OnUi(() => tray.Control<ToolStripStatusLabel>("statusBarItemDriveStatus").Text) == "Ready");
                Assert.Contains("<sync path=\"" + folder + "\" databaseFilename=\"BESTOfflineSeries.sdf\" detectRemovableMedia=\"0\"", Tray.ConfigFileText);
                Assert.Equal("Fixed Path", tray.OnUi(() => tray.Control<ToolStripDropDownButton>("statusBarItemDevices").Text));

                // The folder is removed while the tray runs. The tray notices without any input,
                // clears the active path and then reports no devices.
                Directory.Delete(folder);

                Tray.WaitFor(() => Tray.ConfigFileText.Contains("<sync path=\"\" databaseFilename=\"\" detectRemovableMedia=\"0\""));
                Tray.WaitFor(() => tray.OnUi(() => tray.Control<ToolStripDropDownButton>("statusBarItemDevices").Text) == "NO SYNC DEVICES DETECTED");
                // The drive status label still reads Fixed Path after the folder is gone; only the
                // device button changes.
                Assert.Equal("Fixed Path", tray.OnUi(() => tray.Control<ToolStripStatusLabel>("statusBarItemDriveStatus").Text));
            }
        }

        [Fact]
        public void Exit_WithFileSyncOn_SavesTheFileTargetAsTheActiveOne()
        {
            // This folder is never created, so the fixed target is not activated and the active
            // path stays empty until exit.
            string folder = Path.Combine(Path.GetTempPath(), "tray-absent-" + Guid.NewGuid().ToString("N"));
            FixedPathConfig(folder);

            using (Tray tray = new Tray())
            {
                Tray.WaitFor(() => tray.OnUi(() => tray.Control<ToolStripStatusLabel>("statusBarItemDriveStatus").Text) == "Fixed Path");
                Assert.Contains("<sync path=\"\"", Tray.ConfigFileText);

                // On exit with file sync on, the file target is saved as the active one even
                // though its folder does not exist.
                tray.ClickLater("fileMenuItemExit");
                Tray.WaitFor(() => tray.Form.IsDisposed);

                Assert.Contains("<sync path=\"" + folder + "\" databaseFilename=\"BESTOfflineSeries.sdf\"", Tray.ConfigFileText);
            }
        }

        /// <summary>
        /// Hidden at startup, then shown from the tray menu, the window keeps running and listening
        /// until Exit (Mono raises Load again when ShowInTaskbar changes).
        /// </summary>
        [Fact]
        public void MinimizeOnStartup_AndShowFromTheTray_KeepRunningUntilExit()
        {
            Configuration config = Tray.FreshConfig();
            config.MinimizeOnStartup = true;
            config.Save();

            using (Tray tray = new Tray())
            {
                // A fixed pause checks that the hidden window survives past startup, since no
                // state change marks that moment.
                Thread.Sleep(1000);
                Assert.False(tray.Form.IsDisposed);
                Assert.False(tray.Form.ShowInTaskbar);
                // This message shows that the pipe listener runs while the window is hidden.
                Tray.Send("SYNC|END|Listening at startup;");
                // Comm's events Invoke on the window, which Show makes again: let Comm wait for
                // the next client first.
                Tray.WaitFor(() => tray.Log.LastIndexOf("Waiting for connection") > tray.Log.IndexOf("Listening at startup"));

                // Show makes the window visible in the taskbar. The second message checks that the
                // listener still reaches the window after Load has run again.
                tray.Click("showToolStripMenuItem");
                Thread.Sleep(1000);
                Assert.True(tray.OnUi(() => tray.Form.Visible && tray.Form.ShowInTaskbar));
                Tray.Send("SYNC|END|Listening after Show;");
                Tray.WaitFor(() => tray.Log.Contains("Listening after Show"));

                tray.ClickLater("fileMenuItemExit");
                Tray.WaitFor(() => tray.Form.IsDisposed);
            }
            // Restores the default settings so that MinimizeOnStartup does not hide the window in
            // later tests.
            Tray.FreshConfig();
        }

        [Fact]
        public void Options_Ok_SavesTheChosenSettings()
        {
            // The configuration points at one new folder and the dialog is given another, so the
            // saved path can only have come from the dialog.
            string folder = NewFolder();
            FixedPathConfig(NewFolder());

            // Modal runs the dialog on its own STA thread, so every control change goes through
            // Invoke on that thread.
            OptionsForm options = Tray.Modal(() => new OptionsForm());
            try
            {
                options.Invoke(new Action(() =>
                {
                    Tray.Field<CheckBox>(options, "minimizeOnStartCheckBox").Checked = true;
                    Tray.Field<TextBox>(options, "syncDirectoryTextBox").Text = folder;
                    Tray.Field<TextBox>(options, "syncDatabaseNameTextBox").Text = "Other.sdf";
                    Tray.Field<Button>(options, "okButton").PerformClick();
                }));

                Tray.WaitFor(() => !options.Visible);
                Assert.Equal(DialogResult.OK, options.DialogResult);
                Configuration saved = Tray.Config;
                // Load rereads the file, so the checks below test what was written and not only
                // the in-memory values.
                saved.Load();
                Assert.Equal(folder, saved.FileSyncPath);
                Assert.Equal("Other.sdf", saved.FileSyncDatabaseFilename);
                // With file sync primary, the file target's name and path are copied into the
                // active sync settings, with detection off.
                Assert.Equal("Other.sdf", saved.SyncDatabaseFilename);
                Assert.Equal(folder, saved.SyncPath);
                Assert.False(saved.DetectRemovableMedia);
                Assert.Equal(Configuration.SYNC_PRIMARY_SYNC_FILE, saved.PrimarySyncOption);
                Assert.True(saved.MinimizeOnStartup);
            }
            finally
            {
                Tray.CloseIfOpen(options);
            }
        }

        /// <summary>
        /// With ActiveSync installed both targets can be on, and the primary one becomes the active
        /// sync settings; user-choose clears them.
        /// </summary>
        [Theory]
        [InlineData("primaryIsPDARadioButton", "MobileDevice", true)]
        [InlineData("primaryIsChooseRadioButton", "UserSelect", false)]
        public void Options_Ok_CopiesThePrimaryTargetIntoTheSyncSettings_AndShowsTheActiveSyncVersion(string radio, string stored, bool mobilePath)
        {
            FixedPathConfig(NewFolder());
            // These are the registry values the dialog reads, and 4, 5 and 1 come back on the
            // label as Version 4.5.1.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows CE Services"))
            {
                key.SetValue("MajorVersion", 4, RegistryValueKind.DWord);
                key.SetValue("MinorVersion", 5, RegistryValueKind.DWord);
                key.SetValue("BuildNumber", 1, RegistryValueKind.DWord);
            }
            try
            {
                OptionsForm options = Tray.Modal(() => new OptionsForm());
                try
                {
                    options.Invoke(new Action(() =>
                    {
                        Assert.Equal("Version 4.5.1", Tray.Field<Label>(options, "ActiveSyncVersionLabel").Text);
                        Tray.Field<CheckBox>(options, "syncMobileCheckbox").Checked = true;
                        Tray.Field<RadioButton>(options, radio).Checked = true;
                        Tray.Field<Button>(options, "okButton").PerformClick();
                    }));

                    Tray.WaitFor(() => !options.Visible);
                    // With the PDA primary, the mobile path and database name are copied into the
                    // active settings; user-choose leaves both empty. Detection is 0 in both
                    // cases.
                    string expected = mobilePath ? Tray.Config.MobileSyncPath : "";
                    Assert.Contains("<sync path=\"" + expected + "\" databaseFilename=\"" + (mobilePath ? "BESTOfflineSeries.sdf" : "") + "\" detectRemovableMedia=\"0\"", Tray.ConfigFileText);
                    Assert.Contains("fileSyncEnabled=\"true\" mobileSyncEnabled=\"true\" primarySyncOption=\"" + stored + "\"", Tray.ConfigFileText);
                }
                finally
                {
                    Tray.CloseIfOpen(options);
                }
            }
            finally
            {
                // The key is deleted even when an assertion fails, so later tests run without it.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows CE Services");
            }
        }

        [Theory]
        [InlineData("syncDirectoryTextBox", "", "Database sync path cannot be empty.")]
        [InlineData("syncDatabaseNameTextBox", "sub/BEST.sdf", "Database filename must not contain /, \\, or :")]
        public void Options_InvalidSetting_KeepsTheDialogOpen(string box, string text, string message)
        {
            FixedPathConfig(NewFolder());
            // A snapshot of the file, used to show that a rejected OK writes nothing.
            string before = Tray.ConfigFileText;

            OptionsForm options = Tray.Modal(() => new OptionsForm());
            try
            {
                // BeginInvoke is needed because the message box runs modally inside the click, and
                // Invoke would not return until the box closed.
                options.BeginInvoke(new Action(() =>
                {
                    Tray.Field<TextBox>(options, box).Text = text;
                    Tray.Field<Button>(options, "okButton").PerformClick();
                }));

                Form messageBox = Tray.WaitForMessageBox();
                Assert.Contains(message, Tray.MessageText(messageBox));
                Tray.Answer(messageBox, DialogResult.OK);
                Tray.WaitFor(() => !messageBox.Visible);
                // A short pause gives the dialog time to close, if it were going to, after the
                // message box goes away; only then is Visible checked.
                Thread.Sleep(300);

                Assert.True(options.Visible);
                Assert.Equal(before, Tray.ConfigFileText);
            }
            finally
            {
                Tray.CloseIfOpen(options);
            }
        }

        [Fact]
        public void Options_MissingFolder_IsCreatedWhenTheUserAgrees()
        {
            FixedPathConfig(NewFolder());
            // The folder is not created here, so OK with this path leads to the create question.
            string folder = Path.Combine(Path.GetTempPath(), "tray-new-" + Guid.NewGuid().ToString("N"));

            OptionsForm options = Tray.Modal(() => new OptionsForm());
            try
            {
                options.BeginInvoke(new Action(() =>
                {
                    Tray.Field<TextBox>(options, "syncDirectoryTextBox").Text = folder;
                    Tray.Field<Button>(options, "okButton").PerformClick();
                }));

                Form question = Tray.WaitForMessageBox();
                Assert.Contains("Would you like to create it?", Tray.MessageText(question));
                // Yes creates the folder and lets OK finish, saving the folder as the file sync
                // path.
                Tray.Answer(question, DialogResult.Yes);

                Tray.WaitFor(() => !options.Visible);
                Assert.True(Directory.Exists(folder));
                Assert.Contains("<fileSync path=\"" + folder + "\"", Tray.ConfigFileText);
            }
            finally
            {
                Tray.CloseIfOpen(options);
            }
        }

        [Fact]
        public void Options_DuringATransfer_IsReadOnly()
        {
            FixedPathConfig(NewFolder());
            using (Tray tray = new Tray())
            {
                // With the flag set, Options opens with OK and the device settings disabled and
                // the read-only label shown.
                Tray.SetField(tray.Form, "m_isSyncInProgress", true);
                tray.ClickLater("toolsMenuItemOptions");

                OptionsForm options = Tray.WaitForForm<OptionsForm>(f => f.Visible);
                options.Invoke(new Action(() =>
                {
                    Assert.False(Tray.Field<Button>(options, "okButton").Enabled);
                    Assert.False(Tray.Field<GroupBox>(options, "groupBoxDeviceSettings").Enabled);
                    Assert.True(Tray.Field<Label>(options, "readOnlyLabel").Visible);
                }));
                Tray.Answer(options, DialogResult.Cancel);
                Tray.SetField(tray.Form, "m_isSyncInProgress", false);
            }
        }

        [Fact]
        public void ConfigureRemovableMedia_Opens_AndListsNoDrives_SinceMonoReportsNoRemovableDrives()
        {
            FixedPathConfig(NewFolder());
            using (Tray tray = new Tray())
            {
                // Opened without waiting, because the menu item shows a modal dialog.
                tray.ClickLater("configureRemovableMediaToolStripMenuItem");

                ConfigureRemovableMediaForm media = Tray.WaitForForm<ConfigureRemovableMediaForm>(f => f.Visible);
                media.Invoke(new Action(() =>
                {
                    // Mono reports no removable drives, so refresh leaves the list empty, Select
                    // All has nothing to pick and Configure stays disabled.
                    Tray.Field<Button>(media, "refreshButton").PerformClick();
                    Tray.Field<Button>(media, "selectAllButton").PerformClick();
                    Assert.Empty(Tray.Field<ListBox>(media, "mediaListBox").Items);
                    Assert.False(Tray.Field<Button>(media, "configureButton").Enabled);

                    // A listed drive that is gone by the time Deconfigure refreshes the list.
                    Tray.Field<ListBox>(media, "mediaListBox").Items.Add("/ (Removable Disk)");
                    // m_drives gets a matching entry so that list index 0 resolves to a drive.
                    // After Deconfigure, the list is empty and the cursor is back to the default.
                    Tray.Field<System.Collections.Generic.List<DriveInfo>>(media, "m_drives").Add(new DriveInfo("/"));
                    Tray.Field<ListBox>(media, "mediaListBox").SelectedIndex = 0;
                    Tray.Field<Button>(media, "deconfigureButton").PerformClick();
                    Assert.Empty(Tray.Field<ListBox>(media, "mediaListBox").Items);
                    Assert.Equal(Cursors.Default, media.Cursor);
                }));
                // The Close button is used rather than setting DialogResult, so the dialog's own
                // close path runs.
                media.Invoke(new Action(() => Tray.Field<Button>(media, "closeButton").PerformClick()));
                Tray.WaitFor(() => !media.Visible);
            }
        }

        [Fact]
        public void AboutBox_ShowsTheAssemblyVersion()
        {
            FixedPathConfig(NewFolder());
            using (Tray tray = new Tray())
            {
                tray.ClickLater("helpMenuItemAbout");

                AboutBox about = Tray.WaitForForm<AboutBox>(f => f.Visible);
                // The label is expected to read Version followed by the four-part version of the
                // tray's assembly.
                string version = typeof(MainForm).Assembly.GetName().Version.ToString();
                Assert.Equal("Version " + version, about.Invoke(new Func<string>(() => Tray.Field<Label>(about, "labelVersion").Text)));
                Tray.Answer(about, DialogResult.OK);
                Tray.WaitFor(() => !about.Visible);
            }
        }

        [Fact]
        public void Save_WritesTheLogToTheChosenFile()
        {
            FixedPathConfig(NewFolder());
            string file = Path.Combine(NewFolder(), "log.txt");
            using (Tray tray = new Tray())
            {
                Tray.WaitFor(() => tray.Log.Contains("Waiting for connection"));
                // Presetting the file name skips the save dialog. The expected file content is the
                // log text plus one line end.
                Tray.SetField(tray.Form, "m_saveFilename", file);
                tray.Click("saveToolStripMenuItem");
                Assert.Equal(tray.Log + Environment.NewLine, File.ReadAllText(file));
            }
        }

        /// <summary>
        /// Named events do not cross processes under Mono, so the service's events are created here.
        /// </summary>
        [Fact]
        public void CancelSyncAndUploadHistory_SetTheServiceEvents_OrLogWhyNot()
        {
            FixedPathConfig(NewFolder());
            using (Tray tray = new Tray())
            {
                // Before the named events exist, both handlers log why they could not act instead
                // of throwing.
                tray.OnUi(() => Tray.Call(tray.Form, "cancelSyncMenuItem_Click", null, EventArgs.Empty));
                tray.OnUi(() => Tray.Call(tray.Form, "uploadHistoryMenuItem_Click", null, EventArgs.Empty));
                Assert.Contains("[MENU]> Unable to cancel the sync:", tray.Log);
                Assert.Contains("[MENU]> Unable to upload history:", tray.Log);

                // Created here, these are the events the handlers open by name, and both must be
                // signalled right after the clicks.
                using (EventWaitHandle cancel = new EventWaitHandle(false, EventResetMode.ManualReset, MainForm.EVENT_SYNC_CANCEL_NAME))
                using (EventWaitHandle upload = new EventWaitHandle(false, EventResetMode.ManualReset, MainForm.EVENT_SYNC_UPLOAD_HISTORY_NAME))
                {
                    tray.OnUi(() => Tray.Call(tray.Form, "cancelSyncMenuItem_Click", null, EventArgs.Empty));
                    tray.OnUi(() => Tray.Call(tray.Form, "uploadHistoryMenuItem_Click", null, EventArgs.Empty));
                    // WaitOne(0) reads the state without blocking, and manual reset keeps an event
                    // signalled after Set.
                    Assert.True(cancel.WaitOne(0));
                    Assert.True(upload.WaitOne(0));
                }
            }
        }

        [Fact]
        public void SyncMonitor_InProgressEventStartsTheAnimationAndCancel_ResetStopsThem()
        {
            // The in-progress event is created before the tray starts, so it is there when the
            // tray begins watching it.
            using (EventWaitHandle inProgress = new EventWaitHandle(false, EventResetMode.ManualReset, MainForm.EVENT_SYNC_IN_PROGRESS_NAME))
            using (Tray tray = new Tray())
            {
                NotifyIcon trayIcon = tray.Control<NotifyIcon>("trayIcon");
                // The idle icon, compared by reference to tell it apart from the animation frames.
                Icon still = trayIcon.Icon;
                // Mono answers false for Enabled of any item in a closed drop-down: read the item's own flag.
                Func<bool> cancelEnabled = () => tray.OnUi(() => (bool)typeof(ToolStripItem).GetField("enabled", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tray.Control<ToolStripItem>("cancelSyncToolStripMenuItem")));

                // Signalling the event should change the icon and enable Cancel together.
                inProgress.Set();
                Tray.WaitFor(() => trayIcon.Icon != still && cancelEnabled());

                // The animator puts the still icon back when it stops.
                inProgress.Reset();
                // After the reset, the idle icon returns and Cancel is disabled again.
                Tray.WaitFor(() => trayIcon.Icon == still && !cancelEnabled());
            }
        }
    }
}
