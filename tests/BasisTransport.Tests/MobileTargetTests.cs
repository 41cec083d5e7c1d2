/*
 * Exercises the tray's mobile sync target, with RAPI_DEVICE_ROOT pointing at a temporary folder
 * whose nested database file the tray reads and writes as the device copy. PlugIn writes a fresh
 * configuration that syncs to the device only and copies to a per-test host folder; each test then
 * starts a Tray, polls the form's m_mobileDeviceStatus field and checks which direction the
 * database was copied. Sync sends a sync service message sequence over the pipe, which moves the
 * status to ActiveWithNewData. Renaming the device folder away and back makes the tray treat the
 * device as unplugged and then reconnected.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Pelratec.BasisTransport;
using Xunit;

namespace BasisTransport.Tests
{
    /// <summary>
    /// The mobile target, with the RAPI stand-in's device folder as the device.
    /// </summary>
    public class MobileTargetTests : IDisposable
    {
        /// <summary>
        /// Separate device and host folders per test instance, so copies in either direction start
        /// from nothing.
        /// </summary>
        private readonly string m_device = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"));
        private readonly string m_host = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The path where the tray is expected to find the database on the device; PlugIn creates
        /// its folders.
        /// </summary>
        private string DeviceFile
        {
            get { return Path.Combine(m_device, "My Documents", "BEST Transport", "BESTOfflineSeries.sdf"); }
        }

        private string HostFile
        {
            get { return Path.Combine(m_host, "BESTOfflineSeries.sdf"); }
        }

        /// <summary>
        /// Mobile sync only, the device plugged in, holding a database when one is given.
        /// </summary>
        private void PlugIn(string database)
        {
            // The folders are created even when database is null, so the device is present but
            // holds no database.
            Directory.CreateDirectory(Path.GetDirectoryName(DeviceFile));
            if (database != null)
            {
                File.WriteAllText(DeviceFile, database);
            }
            // This is set before any Tray starts so the tray finds this folder as the device;
            // Dispose clears it for later tests.
            Environment.SetEnvironmentVariable("RAPI_DEVICE_ROOT", m_device);

            // FreshConfig drops both the file and the cached settings, so only the values set
            // below differ from the defaults.
            Configuration config = Tray.FreshConfig();
            config.SyncToFile = false;
            config.SyncToMobileDevice = true;
            config.PrimarySyncOption = Configuration.SYNC_PRIMARY_MOBILE;
            config.MobileSyncPath = m_host;
            config.Save();
        }

        /// <summary>
        /// Reads the private status field by reflection and compares its string form, such as
        /// Active, ActiveWithNewData, Ejected or Inactive.
        /// </summary>
        private static string Status(Tray tray)
        {
            return Tray.Field(tray.Form, "m_mobileDeviceStatus").ToString();
        }

        /// <summary>
        /// Runs a sync with steps, which leaves new data on the host for the device.
        /// </summary>
        private static void Sync(Tray tray)
        {
            // START announces two steps, one STEP follows, then END. Only after the whole sequence
            // is the status expected to read ActiveWithNewData.
            Tray.Send("SYNC|START|2|Download started;", "SYNC|STEP|1|Copying;", "SYNC|END|Download done;");
            Tray.WaitFor(() => Status(tray) == "ActiveWithNewData");
        }

        public void Dispose()
        {
            // Clearing the variable keeps later tray tests from finding a device.
            Environment.SetEnvironmentVariable("RAPI_DEVICE_ROOT", null);
        }

        [Fact]
        public void Activation_CopiesTheDeviceDatabase_SyncMarksNewData_AndEjectCopiesItBack()
        {
            PlugIn("device data");

            using (Tray tray = new Tray())
            {
                // Activation copies the device database to the host and saves the host folder as
                // the active sync path, with detection 0.
                Tray.WaitFor(() => Status(tray) == "Active");
                Assert.Equal("device data", File.ReadAllText(HostFile));
                Assert.Contains("<sync path=\"" + m_host + "\" databaseFilename=\"BESTOfflineSeries.sdf\" detectRemovableMedia=\"0\"", Tray.ConfigFileText);

                Sync(tray);
                Tray.WaitFor(() => tray.OnUi(() => tray.Control<ToolStripItem>("statusBarItemEject").Visible));

                // The host copy changes after the sync, so the later device check passes only if
                // eject copies host to device.
                File.WriteAllText(HostFile, "host data");
                tray.Click("statusBarItemEject");

                Tray.WaitFor(() => Status(tray) == "Ejected");
                Assert.Equal("host data", File.ReadAllText(DeviceFile));
                // Eject clears both the active sync path and the database name in the saved file.
                Assert.Contains("<sync path=\"\" databaseFilename=\"\"", Tray.ConfigFileText);
                Tray.WaitFor(() => !tray.OnUi(() => tray.Control<ToolStripItem>("statusBarItemEject").Visible));
            }
        }

        [Fact]
        public void Exit_WithFileSyncOnWhileTheDeviceIsTheTarget_SavesTheFileTargetWithItsOwnAutodetect()
        {
            PlugIn("device data");
            // File sync is also turned on while the device stays primary. On exit, the saved
            // active target is the file target with its own detection value of 1, not the device's
            // 0.
            Tray.Config.SyncToFile = true;
            Tray.Config.Save();

            using (Tray tray = new Tray())
            {
                Tray.WaitFor(() => Status(tray) == "Active");

                // Exit is clicked without waiting, and the saved file is read only once the form
                // is disposed.
                tray.ClickLater("fileMenuItemExit");
                Tray.WaitFor(() => tray.Form.IsDisposed);

                Assert.Contains("<sync path=\"" + Tray.Config.FileSyncPath + "\" databaseFilename=\"BESTOfflineSeries.sdf\" detectRemovableMedia=\"1\"", Tray.ConfigFileText);
            }
        }

        [Fact]
        public void Eject_WithNoHostCopy_FailsWithItsMessageInTheLog()
        {
            // The device is present without a database, so activation leaves no host file and
            // eject has nothing to copy back.
            PlugIn(null);

            using (Tray tray = new Tray())
            {
                Tray.WaitFor(() => Status(tray) == "Active");
                Assert.False(File.Exists(HostFile));

                tray.Click("statusBarItemEject");

                // The failure shows only in the log text, and the device file stays absent.
                Tray.WaitFor(() => tray.Log.Contains("The local copy of the database was not found at " + HostFile));
                Assert.False(File.Exists(DeviceFile));
            }
        }

        [Fact]
        public void UnpluggingWithNewData_OpensTheEjectPrompt_ReconnectKeepsTheData_DiscardDropsIt()
        {
            PlugIn("device data");
            EjectMobileDeviceForm prompt = null;

            using (Tray tray = new Tray())
            {
                try
                {
                    Tray.WaitFor(() => Status(tray) == "Active");
                    Sync(tray);

                    // Moving the folder away makes the device look unplugged. With new data
                    // pending, the tray opens the eject prompt.
                    Directory.Move(m_device, m_device + ".off");
                    prompt = Tray.WaitForForm<EjectMobileDeviceForm>();
                    // Putting the folder back before anyone answers lets the tray close the prompt
                    // itself. The new-data status is kept and the device file is left untouched.
                    Directory.Move(m_device + ".off", m_device);

                    Tray.WaitFor(() => Tray.Field(tray.Form, "m_frmEjectMobileDevice") == null);
                    Assert.Equal("ActiveWithNewData", Status(tray));
                    Assert.Equal("device data", File.ReadAllText(DeviceFile));

                    Directory.Move(m_device, m_device + ".off");
                    // The second unplug must open a new prompt, so the search skips the one from
                    // the first round.
                    prompt = Tray.WaitForForm<EjectMobileDeviceForm>(f => f != prompt);
                    // Cancel on the prompt discards the new data: the status drops to Inactive and
                    // the form's prompt field is cleared.
                    Tray.Answer(prompt, DialogResult.Cancel);

                    Tray.WaitFor(() => Status(tray) == "Inactive" && Tray.Field(tray.Form, "m_frmEjectMobileDevice") == null);
                }
                finally
                {
                    // Closes a prompt that a failed assertion left open, so it does not outlive
                    // the test.
                    Tray.CloseIfOpen(prompt);
                }
            }
        }
    }
}
