using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Pelratec.BasisTransport;
using Xunit;

namespace BasisTransport.Tests
{
    /// <summary>
    /// The tray's own Comm listener, with a real pipe client in the sync service's place.
    /// </summary>
    public class CommTests
    {
        /// <summary>
        /// Saved before new Tray() so the stored settings already name a fixed directory instead of
        /// auto-detecting removable media.
        /// </summary>
        private static Tray StartTray()
        {
            Configuration config = Tray.FreshConfig();
            config.FileSyncDetectRemovableMedia = false;
            config.FileSyncPath = Path.GetTempPath();
            config.Save();
            return new Tray();
        }

        [Fact]
        public void SyncAndDeviceMessages_RaiseTheirEvents_AndDriveTheStatusBar()
        {
            using (Tray tray = StartTray())
            {
                List<string> seen = new List<string>();
                tray.Comm.StatusChanged += s => seen.Add("status " + s);
                tray.Comm.SyncBegin += (n, t) => seen.Add("begin " + n + " " + t);
                tray.Comm.SyncStep += (i, t) => seen.Add("step " + i + " " + t);
                tray.Comm.SyncEnd += t => seen.Add("end " + t);
                tray.Comm.DeviceStatus += (r, a, p) => seen.Add("device " + r + " " + a + " " + p);

                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", "BATRANSPIPE", PipeDirection.Out))
                {
                    pipe.Connect(10000);
                    Write(pipe, "SYNC|START|3|Download;");
                    Write(pipe, "SYNC|STEP|2|Copying;");
                    // After START with 3 steps and STEP 2, the bar shows 2 and is visible.
                    Assert.Equal("Online", tray.OnUi(() => tray.Control<ToolStripStatusLabel>("statusBarItemOverall").Text));
                    Assert.Equal(2, tray.OnUi(() => tray.Control<ToolStripProgressBar>("statusBarItemProgress").Value));
                    Assert.True(tray.OnUi(() => tray.Control<ToolStripProgressBar>("statusBarItemProgress").Visible));
                    // Neither a heartbeat nor an unknown message raises an event.
                    Write(pipe, "HEARTBEAT;");
                    Write(pipe, "BOGUS|1;");
                    // A message split across two writes is joined at the ';' and raises one step
                    // 4.
                    Write(pipe, "SYNC|STE");
                    Write(pipe, "P|4|Half;");
                    // Two messages in one write raise two events.
                    Write(pipe, "SYNC|STEP|5|Five;SYNC|STEP|6|Six;");
                    // A START without a count gives -1 and a default title; a count that is not a
                    // number gives -1 with the given title.
                    Write(pipe, "SYNC|START;");
                    Write(pipe, "SYNC|START|many|Title;");
                    // 1 and 0 read as true and false, and the path comes back upper-cased.
                    Write(pipe, "DEVICE|STATUS|1|0|e:\\;");
                    Write(pipe, "SYNC|END|Done;");
                }
                // Leaving the using closes the pipe, which raises status Disconnected; the list is
                // compared only after that.
                Tray.WaitFor(() => seen.Contains("status Disconnected"));

                Assert.Equal(new[]
                {
                    "status Connected", "begin 3 Download", "step 2 Copying", "step 4 Half", "step 5 Five", "step 6 Six",
                    "begin -1 Download started ...", "begin -1 Title", "device True False E:\\", "end Done",
                    "status Disconnected",
                }, seen);
                Tray.WaitFor(() => tray.OnUi(() => tray.Control<ToolStripStatusLabel>("statusBarItemOverall").Text) == "Offline");
                Assert.Contains("[COMM]> Done", tray.Log);
                Assert.False(tray.OnUi(() => tray.Control<ToolStripProgressBar>("statusBarItemProgress").Visible));
            }
        }

        private static void Write(NamedPipeClientStream pipe, string text)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            pipe.Write(bytes, 0, bytes.Length);
            pipe.Flush();
            // The pause lets the tray handle each write on its own before the next one or an
            // assertion.
            Thread.Sleep(300);
        }

        /// <summary>
        /// A mismatch with the active target is logged with its own reason on the second report in
        /// a row only, and a clean report resets the count.
        /// </summary>
        [Fact]
        public void DeviceStatusMismatch_IsLoggedOnTheSecondReportInARow()
        {
            using (Tray tray = StartTray())
            {
                // Waits for Ready so the active path and auto-detect flag are settled before they
                // are read.
                Tray.WaitFor(() => tray.OnUi(() => tray.Control<ToolStripStatusLabel>("statusBarItemDriveStatus").Text) == "Ready");
                string path = Tray.Config.SyncPath;
                bool autodetect = Tray.Config.DetectRemovableMedia;
                // Counts occurrences: n matches split the log into n + 1 parts.
                Func<string, int> logged = text => tray.Log.Split(new[] { text }, StringSplitOptions.None).Length - 1;
                string pathMismatch = "ERROR: Settings mismatch - Comm sync path is elsewhere and Tray sync path is " + path;

                tray.OnUi(() => tray.Form.UpdateCommDeviceStatus(true, autodetect, "elsewhere"));
                Assert.Equal(0, logged(pathMismatch));
                // The second report logs it and the third adds nothing, so a run of mismatches
                // logs once.
                tray.OnUi(() => tray.Form.UpdateCommDeviceStatus(true, autodetect, "elsewhere"));
                tray.OnUi(() => tray.Form.UpdateCommDeviceStatus(true, autodetect, "elsewhere"));
                Assert.Equal(1, logged(pathMismatch));

                // A matching report logs the path and resets the mismatch count.
                tray.OnUi(() => tray.Form.UpdateCommDeviceStatus(true, autodetect, path));
                Assert.Contains("Sync path is " + path, tray.Log);
                tray.OnUi(() => tray.Form.UpdateCommDeviceStatus(false, autodetect, path));
                Assert.Equal(0, logged("does not detect available device"));
                tray.OnUi(() => tray.Form.UpdateCommDeviceStatus(false, autodetect, path));
                Assert.Equal(1, logged("does not detect available device"));
                // One path mismatch and one device mismatch: two errors in all.
                Assert.Equal(2, logged("ERROR:"));
            }
        }
    }
}
