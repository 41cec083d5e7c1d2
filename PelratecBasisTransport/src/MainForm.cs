/*
 * Runs the tray window that watches for sync targets and reports the sync engine's progress. A
 * target is a mobile device reached through RAPI and ActiveSync, a removable drive whose root
 * holds a tag file, or a fixed folder. MainForm_Load makes sure only one instance runs, wires the
 * Comm events and starts two background workers. bgwDriveStatus polls once a second, drives the
 * target state machine in m_mobileDeviceStatus and m_directoryStatus, and writes the chosen path
 * into the shared Configuration; bgwSyncMonitor follows a named system event to start and stop the
 * tray animation. Menu clicks, ActiveSync callbacks and the options dialog only set request states
 * that the drive loop acts on later; worker threads and Comm handlers reach controls through
 * Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using OpenNETCF.Desktop.Communication;

namespace Pelratec.BasisTransport
{
   public class MainForm : Form
   {
      #region Constants ***************************************************

      /// <summary>
      /// Keys into iconImageList. InitializeComponent assigns these same strings with SetKeyName,
      /// and the Devices list and the eject animation look images up by them, so a renamed key must
      /// change in both places.
      /// </summary>
      private const string IMAGE_EJECT        = "eject";
      private const string IMAGE_EJECTGLOW    = "ejectglow";
      private const string IMAGE_THUMBDRIVE   = "thumb";
      private const string IMAGE_MOBILE       = "mobile";
      private const string IMAGE_FOLDER       = "folder";
      private const string IMAGE_REDX         = "redx";

      //
      // Events used to communicate between the application and the tray application
      // These events are managed system-wide so the name used must begin with "Global\\"
      // to ensure that the event is visible to the system and not just to the listening process
      //

      /// <summary>
      /// Event used to determine if the tray application is already running
      /// </summary>
      public static readonly string EVENT_TRAY_SINGLETON_NAME        = "BATRANS_TRAY_SINGLETON";

      /// <summary>
      /// Event set when a sync is in progress
      /// </summary>
      public static readonly string EVENT_SYNC_IN_PROGRESS_NAME      = @"Global\BATRANS_SYNC_IN_PROGRESS_EVENT";

      /// <summary>
      /// Event set to request cancellation of a sync
      /// </summary>
      public static readonly string EVENT_SYNC_CANCEL_NAME           = @"Global\BATRANS_SYNC_CANCEL_EVENT";

      /// <summary>
      /// Event set when the sync engine has history information available to upload
      /// </summary>
      public static readonly string EVENT_SYNC_HISTORY_ENABLED_NAME  = @"Global\BATRANS_SYNC_HISTORY_ENABLED_EVENT";

      /// <summary>
      /// Event set to request an upload of the local history table to the device
      /// </summary>
      public static readonly string EVENT_SYNC_UPLOAD_HISTORY_NAME   = @"Global\BATRANS_SYNC_HISTORY_UPLOAD_EVENT";

      /// <summary>
      /// Composite format whose {0} takes the device's Personal folder from
      /// GetDeviceSystemFolderPath. For a returned folder P, activation and eject both use P\BEST
      /// Transport\BESTOfflineSeries.sdf on the device.
      /// </summary>
      public static readonly string SDF_PATH_MOBILE = "{0}\\BEST Transport"; // %CSIDL_PERSONAL%
      public static readonly string SDF_FILE_MOBILE = "BESTOfflineSeries.sdf";

      /// <summary>
      /// Signatures for Control.Invoke. The drive loop, the sync monitor and the Comm handlers call
      /// UI methods through these, so the work runs on the form's thread.
      /// </summary>
      private delegate void AddStatusTextDelegate(string source, string text);
      private delegate void ProgressBarEndDelegate();
      private delegate void ProgressBarStartDelegate(int numSteps);
      private delegate void ProgressBarStepDelegate(int stepNum);
      private delegate void UpdateCommStatusDelegate(Comm.ConnectionStatus status, string statusText, Color textForeColor, Color textBackColor);
      private delegate void UpdateCommDeviceStatusDelegate(bool ready, bool autodetect, string path);
      private delegate void UpdateTransferModeDelegate(string text);
      private delegate void UpdateTrayIconDelegate();
      private delegate void ShowMessageDelegate(string message, MessageForm.MessageImage msgImage, int displayTime);
      private delegate void UpdateTransferStatusDelegate(DeviceStatus deviceStatus);
      private delegate void ShowMainWindowDelegate();
      private delegate void UpdateDeviceMenuDelegate();
      private delegate void ShowBalloonTipDelegate(int timeout, string tipTitle, string tipText, ToolTipIcon tipIcon);

      #endregion

      #region DeviceStatus/Database Filename

      /// <summary>
      /// Indexed by (int)DeviceStatus in UpdateTransferStatus, so its 11 entries must follow that
      /// enum's order. The NoDevices entry is not read there, because UpdateTransferStatus shows
      /// ConfiguredDeviceText for that status instead.
      /// </summary>
      private string[] DeviceStatusDescription = new string[]
      {
         "NO SYNC DEVICES DETECTED",      // DeviceStatus.NoDevices,
         "Ready",                         // DeviceStatus.MobileReady
         "Ready",                         // DeviceStatus.ThumbReady
         "Ready",                         // DeviceStatus.DiskFileReady
         "Not Ready",                     // DeviceStatus.MobileNotReady
         "Not Ready",                     // DeviceStatus.ThumbNotReady
         "Not Ready",                     // DeviceStatus.DiskFileNotReady
         "Activating . . .",              // DeviceStatus.MobileActivating
         "Ejecting . . .",                // DeviceStatus.MobileEjecting
         "ERROR",                         // DeviceStatus.Error
         "Transfer in progress . . ."     // DeviceStatus.TransferInProgress
      };

      /// <summary>
      /// Indexed by (int)DeviceTypes, so the entries must keep the enum's order. The first value is
      /// the iconImageList key.
      /// </summary>
      private List<DeviceInfo> Devices = new List<DeviceInfo>()
      {
         new DeviceInfo(IMAGE_THUMBDRIVE, "Auto Detect"),
         new DeviceInfo(IMAGE_MOBILE,     "Mobile Device"),
         new DeviceInfo(IMAGE_FOLDER,     "Fixed Path"),
         new DeviceInfo(IMAGE_REDX,       "NO SYNC DEVICES DETECTED")
      };

      #endregion **********************************************************

      #region Controls

      private System.ComponentModel.IContainer components = null;
      private System.Windows.Forms.NotifyIcon trayIcon;
      private System.Windows.Forms.ContextMenuStrip trayContextMenu;
      private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem showToolStripMenuItem;
      private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
      private System.ComponentModel.BackgroundWorker bgwTrayIconAnimator;
      private System.Windows.Forms.ImageList trayIconImageList;
      private System.Windows.Forms.MenuStrip mainMenu;
      private System.Windows.Forms.ToolStripMenuItem editMenu;
      private System.Windows.Forms.ToolStripMenuItem editMenuItemCopy;
      private System.Windows.Forms.ToolStripMenuItem editMenuItemSelectAll;
      private System.Windows.Forms.ToolStripMenuItem toolsMenu;
      private System.Windows.Forms.ToolStripMenuItem toolsMenuItemOptions;
      private System.Windows.Forms.ToolStripMenuItem helpMenu;
      private System.Windows.Forms.ToolStripMenuItem helpMenuItemAbout;
      private System.Windows.Forms.StatusStrip statusBar;
      private System.Windows.Forms.ToolStripStatusLabel statusBarItemOverall;
      private System.Windows.Forms.ToolStripProgressBar statusBarItemProgress;
      private System.Windows.Forms.TextBox statusTextBox;
      private System.Windows.Forms.ToolStripMenuItem fileMenu;
      private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem fileMenuItemExit;
      private System.Windows.Forms.ToolStripMenuItem configureRemovableMediaToolStripMenuItem;
      private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
      private System.Windows.Forms.ToolStripStatusLabel statusBarItemDriveStatus;
      private System.ComponentModel.BackgroundWorker bgwDriveStatus;
      private System.Windows.Forms.ToolStripMenuItem cancelSyncToolStripMenuItem;
      private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
      private System.Windows.Forms.ToolStripMenuItem uploadHistoryToolStripMenuItem1;
      private System.Windows.Forms.ToolStripMenuItem syncToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem uploadHistoryToolStripMenuItem;
      private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
      private System.Windows.Forms.ToolStripMenuItem cancelToolStripMenuItem;
      private System.ComponentModel.BackgroundWorker bgwSyncMonitor;
      private System.ComponentModel.BackgroundWorker bgwMobileDeviceStatus;
      private System.Windows.Forms.ToolStripDropDownButton statusBarItemDevices;
      private System.Windows.Forms.ToolStripDropDownButton statusBarItemEject;
      private System.Windows.Forms.ImageList iconImageList;
      private System.Windows.Forms.Timer timerAnimateEject;
      private System.Windows.Forms.ToolStripMenuItem ejectToolStripMenuItem;
      private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;

      /// <summary>
      /// Drop-down entries built once in MainForm_Load, each with its DeviceTypes in Tag.
      /// SetupDeviceMenu re-adds them to the status bar button on every refresh, so it depends on
      /// Load having created them.
      /// </summary>
      private ToolStripMenuItem m_menuItemThumbDrive;
      private ToolStripMenuItem m_menuItemMobile;
      private ToolStripMenuItem m_menuItemFixedPath;

      #endregion

      // The filename where the history will be written.
      private string m_saveFilename = null;

      /// <summary>
      /// Named event that marks the running instance. MainForm_Load also treats a non-null value as
      /// "load already done", and PrepareForShutdown closes it.
      /// </summary>
      private EventWaitHandle   m_singleton;
      private Configuration     m_config;
      
      /// <summary>
      /// Created in MainForm_Load. Its events feed the Comm_ handlers, and PrepareForShutdown
      /// cancels it.
      /// </summary>
      private Comm      m_comm = null;

      /// <summary>
      /// Last sync path logged by UpdateCommDeviceStatus. Starting at "-1" makes the first matching
      /// path that Comm reports differ from it, so that path is logged.
      /// </summary>
      private string m_lastCommSyncPath  = "-1";

      protected override void Dispose(bool disposing)
      {
          if (disposing && (components != null))
          {
              components.Dispose();
          }
          base.Dispose(disposing);
      }

      /// <summary>
      /// Builds the controls and wires their handlers. The upload-history, cancel-sync and eject
      /// items start disabled. UpdateCommStatus and UpdateTransferStatus enable the upload items,
      /// TrayIconAnimationStart enables the cancel items, and timer_AnimateEject enables eject. The
      /// eject timer is enabled here and ticks every 500 ms from the start.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();

         System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
         System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
         System.Windows.Forms.ToolStripSeparator toolStripSeparator;

         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));

         this.trayIcon                          = new System.Windows.Forms.NotifyIcon(this.components);
         this.trayContextMenu                   = new System.Windows.Forms.ContextMenuStrip(this.components);
         this.showToolStripMenuItem             = new System.Windows.Forms.ToolStripMenuItem();
         this.toolStripSeparator7               = new System.Windows.Forms.ToolStripSeparator();
         this.uploadHistoryToolStripMenuItem1   = new System.Windows.Forms.ToolStripMenuItem();
         this.cancelSyncToolStripMenuItem       = new System.Windows.Forms.ToolStripMenuItem();
         this.toolStripSeparator1               = new System.Windows.Forms.ToolStripSeparator();
         this.ejectToolStripMenuItem            = new System.Windows.Forms.ToolStripMenuItem();
         this.toolStripSeparator6               = new System.Windows.Forms.ToolStripSeparator();
         this.exitToolStripMenuItem             = new System.Windows.Forms.ToolStripMenuItem();
         this.bgwTrayIconAnimator               = new System.ComponentModel.BackgroundWorker();
         this.trayIconImageList                 = new System.Windows.Forms.ImageList(this.components);
         this.mainMenu                          = new System.Windows.Forms.MenuStrip();
         this.fileMenu                          = new System.Windows.Forms.ToolStripMenuItem();
         this.saveToolStripMenuItem             = new System.Windows.Forms.ToolStripMenuItem();
         this.saveAsToolStripMenuItem           = new System.Windows.Forms.ToolStripMenuItem();
         this.fileMenuItemExit                  = new System.Windows.Forms.ToolStripMenuItem();
         this.editMenu                          = new System.Windows.Forms.ToolStripMenuItem();
         this.editMenuItemCopy                  = new System.Windows.Forms.ToolStripMenuItem();
         this.editMenuItemSelectAll             = new System.Windows.Forms.ToolStripMenuItem();
         this.syncToolStripMenuItem             = new System.Windows.Forms.ToolStripMenuItem();
         this.uploadHistoryToolStripMenuItem    = new System.Windows.Forms.ToolStripMenuItem();
         this.toolStripSeparator2               = new System.Windows.Forms.ToolStripSeparator();
         this.cancelToolStripMenuItem           = new System.Windows.Forms.ToolStripMenuItem();
         this.toolsMenu                         = new System.Windows.Forms.ToolStripMenuItem();
         this.configureRemovableMediaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.toolStripSeparator4               = new System.Windows.Forms.ToolStripSeparator();
         this.toolsMenuItemOptions              = new System.Windows.Forms.ToolStripMenuItem();
         this.helpMenu                          = new System.Windows.Forms.ToolStripMenuItem();
         this.helpMenuItemAbout                 = new System.Windows.Forms.ToolStripMenuItem();
         this.statusBar                         = new System.Windows.Forms.StatusStrip();
         this.statusBarItemOverall              = new System.Windows.Forms.ToolStripStatusLabel();
         this.statusBarItemDevices              = new System.Windows.Forms.ToolStripDropDownButton();
         this.statusBarItemEject                = new System.Windows.Forms.ToolStripDropDownButton();
         this.statusBarItemDriveStatus          = new System.Windows.Forms.ToolStripStatusLabel();
         this.statusBarItemProgress             = new System.Windows.Forms.ToolStripProgressBar();
         this.statusTextBox                     = new System.Windows.Forms.TextBox();
         this.bgwDriveStatus                    = new System.ComponentModel.BackgroundWorker();
         this.bgwSyncMonitor                    = new System.ComponentModel.BackgroundWorker();
         this.bgwMobileDeviceStatus             = new System.ComponentModel.BackgroundWorker();
         this.iconImageList                     = new System.Windows.Forms.ImageList(this.components);
         this.timerAnimateEject                 = new System.Windows.Forms.Timer(this.components);
         toolStripSeparator5                    = new System.Windows.Forms.ToolStripSeparator();
         toolStripSeparator                     = new System.Windows.Forms.ToolStripSeparator();
         toolStripSeparator3                    = new System.Windows.Forms.ToolStripSeparator();

         this.trayContextMenu.SuspendLayout();
         this.mainMenu.SuspendLayout();
         this.statusBar.SuspendLayout();
         this.SuspendLayout();

         toolStripSeparator5.Name   = "toolStripSeparator5";
         toolStripSeparator5.Size   = new System.Drawing.Size(141, 6);
         toolStripSeparator.Name    = "toolStripSeparator";
         toolStripSeparator.Size    = new System.Drawing.Size(135, 6);
         toolStripSeparator3.Name   = "toolStripSeparator3";
         toolStripSeparator3.Size   = new System.Drawing.Size(135, 6);

         // 
         // trayIcon
         // 
         this.trayIcon.ContextMenuStrip   = this.trayContextMenu;
         this.trayIcon.Icon               = ((System.Drawing.Icon)(resources.GetObject("trayIcon.Icon")));
         this.trayIcon.Text               = "BASIS Transport Tray";
         this.trayIcon.Visible            = true;
         this.trayIcon.MouseDoubleClick  += new System.Windows.Forms.MouseEventHandler(this.trayIcon_DoubleClick);

         // 
         // trayContextMenu
         // 
         this.trayContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showToolStripMenuItem,
            this.toolStripSeparator7,
            this.uploadHistoryToolStripMenuItem1,
            this.cancelSyncToolStripMenuItem,
            this.toolStripSeparator1,
            this.ejectToolStripMenuItem,
            this.toolStripSeparator6,
            this.exitToolStripMenuItem});
         this.trayContextMenu.Name = "notifyContextMenu";
         this.trayContextMenu.Size = new System.Drawing.Size(178, 132);

         //
         // showToolStripMenuItem
         //
         this.showToolStripMenuItem.Font    = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.showToolStripMenuItem.Name    = "showToolStripMenuItem";
         this.showToolStripMenuItem.Size    = new System.Drawing.Size(177, 22);
         this.showToolStripMenuItem.Text    = "Show";
         this.showToolStripMenuItem.Click  += new System.EventHandler(this.trayIconMenuShow_Click);

         // 
         // toolStripSeparator7
         // 
         this.toolStripSeparator7.Name = "toolStripSeparator7";
         this.toolStripSeparator7.Size = new System.Drawing.Size(174, 6);

         // 
         // uploadHistoryToolStripMenuItem1
         //
         this.uploadHistoryToolStripMenuItem1.Enabled  = false;
         this.uploadHistoryToolStripMenuItem1.Name     = "uploadHistoryToolStripMenuItem1";
         this.uploadHistoryToolStripMenuItem1.Size     = new System.Drawing.Size(177, 22);
         this.uploadHistoryToolStripMenuItem1.Text     = "Upload History ...";
         this.uploadHistoryToolStripMenuItem1.Click   += new System.EventHandler(this.uploadHistoryMenuItem_Click);

         // 
         // cancelSyncToolStripMenuItem
         // 
         this.cancelSyncToolStripMenuItem.Enabled  = false;
         this.cancelSyncToolStripMenuItem.Name     = "cancelSyncToolStripMenuItem";
         this.cancelSyncToolStripMenuItem.Size     = new System.Drawing.Size(177, 22);
         this.cancelSyncToolStripMenuItem.Text     = "Cancel sync ...";
         this.cancelSyncToolStripMenuItem.Click   += new System.EventHandler(this.cancelSyncMenuItem_Click);

         // 
         // toolStripSeparator1
         // 
         this.toolStripSeparator1.Name = "toolStripSeparator1";
         this.toolStripSeparator1.Size = new System.Drawing.Size(174, 6);

         // 
         // ejectToolStripMenuItem
         // 
         this.ejectToolStripMenuItem.Enabled   = false;
         this.ejectToolStripMenuItem.Name      = "ejectToolStripMenuItem";
         this.ejectToolStripMenuItem.Size      = new System.Drawing.Size(177, 22);
         this.ejectToolStripMenuItem.Text      = "Eject Mobile Device";
         this.ejectToolStripMenuItem.Click    += new System.EventHandler(this.Eject_Click);

         // 
         // toolStripSeparator6
         // 
         this.toolStripSeparator6.Name = "toolStripSeparator6";
         this.toolStripSeparator6.Size = new System.Drawing.Size(174, 6);

         // 
         // exitToolStripMenuItem
         // 
         this.exitToolStripMenuItem.Name     = "exitToolStripMenuItem";
         this.exitToolStripMenuItem.Size     = new System.Drawing.Size(177, 22);
         this.exitToolStripMenuItem.Text     = "Exit";
         this.exitToolStripMenuItem.Click   += new System.EventHandler(this.trayIconMenuExit_Click);

         // 
         // bgwTrayIconAnimator
         //
         this.bgwTrayIconAnimator.WorkerSupportsCancellation  = true;
         this.bgwTrayIconAnimator.DoWork                     += new System.ComponentModel.DoWorkEventHandler(this.bgwTrayIconAnimator_DoWork);

         // 
         // trayIconImageList
         //
         this.trayIconImageList.ImageStream       = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("trayIconImageList.ImageStream")));
         this.trayIconImageList.TransparentColor  = System.Drawing.Color.Transparent;
         this.trayIconImageList.Images.SetKeyName(0,  "Sync-0.png");
         this.trayIconImageList.Images.SetKeyName(1,  "Sync-1.png");
         this.trayIconImageList.Images.SetKeyName(2,  "Sync-2.png");
         this.trayIconImageList.Images.SetKeyName(3,  "Sync-3.png");
         this.trayIconImageList.Images.SetKeyName(4,  "Sync-4.png");
         this.trayIconImageList.Images.SetKeyName(5,  "Sync-5.png");
         this.trayIconImageList.Images.SetKeyName(6,  "Sync-6.png");
         this.trayIconImageList.Images.SetKeyName(7,  "Sync-7.png");
         this.trayIconImageList.Images.SetKeyName(8,  "Sync-7.png");
         this.trayIconImageList.Images.SetKeyName(9,  "Sync-7.png");

         // 
         // mainMenu
         //
         this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenu,
            this.editMenu,
            this.syncToolStripMenuItem,
            this.toolsMenu,
            this.helpMenu});
         this.mainMenu.Location = new System.Drawing.Point(0, 0);
         this.mainMenu.Name     = "mainMenu";
         this.mainMenu.Size     = new System.Drawing.Size(913, 24);
         this.mainMenu.TabIndex = 1;
         this.mainMenu.Text     = "menuStrip1";

         // 
         // fileMenu
         // 
         this.fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            toolStripSeparator,
            this.saveToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            toolStripSeparator3,
            this.fileMenuItemExit});
         this.fileMenu.Name = "fileMenu";
         this.fileMenu.Size = new System.Drawing.Size(37, 20);
         this.fileMenu.Text = "&File";

         // 
         // saveToolStripMenuItem
         // 
         this.saveToolStripMenuItem.Image                = ((System.Drawing.Image)(resources.GetObject("saveToolStripMenuItem.Image")));
         this.saveToolStripMenuItem.ImageTransparentColor  = System.Drawing.Color.Magenta;
         this.saveToolStripMenuItem.Name                 = "saveToolStripMenuItem";
         this.saveToolStripMenuItem.ShortcutKeys         = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
         this.saveToolStripMenuItem.Size                 = new System.Drawing.Size(138, 22);
         this.saveToolStripMenuItem.Text                 = "&Save";
         this.saveToolStripMenuItem.Click               += new System.EventHandler(this.saveToolStripMenuItem_Click);

         // 
         // saveAsToolStripMenuItem
         // 
         this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
         this.saveAsToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
         this.saveAsToolStripMenuItem.Text = "Save &As";
         this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);

         // 
         // fileMenuItemExit
         // 
         this.fileMenuItemExit.Name = "fileMenuItemExit";
         this.fileMenuItemExit.Size = new System.Drawing.Size(138, 22);
         this.fileMenuItemExit.Text = "E&xit";
         this.fileMenuItemExit.Click += new System.EventHandler(this.fileMenuItemExit_Click);

         // 
         // editMenu
         // 
         this.editMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editMenuItemCopy,
            toolStripSeparator5,
            this.editMenuItemSelectAll});
         this.editMenu.Name = "editMenu";
         this.editMenu.Size = new System.Drawing.Size(39, 20);
         this.editMenu.Text = "&Edit";

         // 
         // editMenuItemCopy
         // 
         this.editMenuItemCopy.Image                = ((System.Drawing.Image)(resources.GetObject("editMenuItemCopy.Image")));
         this.editMenuItemCopy.ImageTransparentColor  = System.Drawing.Color.Magenta;
         this.editMenuItemCopy.Name                 = "editMenuItemCopy";
         this.editMenuItemCopy.ShortcutKeys         = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
         this.editMenuItemCopy.Size                 = new System.Drawing.Size(144, 22);
         this.editMenuItemCopy.Text                 = "&Copy";
         this.editMenuItemCopy.Click               += new System.EventHandler(this.editMenuItemCopy_Click);

         // 
         // editMenuItemSelectAll
         // 
         this.editMenuItemSelectAll.Name  = "editMenuItemSelectAll";
         this.editMenuItemSelectAll.Size  = new System.Drawing.Size(144, 22);
         this.editMenuItemSelectAll.Text  = "Select &All";
         this.editMenuItemSelectAll.Click += new System.EventHandler(this.editMenuItemSelectAll_Click);

         //
         // syncToolStripMenuItem
         //
         this.syncToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uploadHistoryToolStripMenuItem,
            this.toolStripSeparator2,
            this.cancelToolStripMenuItem});
         this.syncToolStripMenuItem.Name = "syncToolStripMenuItem";
         this.syncToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
         this.syncToolStripMenuItem.Text = "&Sync";

         // 
         // uploadHistoryToolStripMenuItem
         //
         this.uploadHistoryToolStripMenuItem.Enabled  = false;
         this.uploadHistoryToolStripMenuItem.Name     = "uploadHistoryToolStripMenuItem";
         this.uploadHistoryToolStripMenuItem.Size     = new System.Drawing.Size(153, 22);
         this.uploadHistoryToolStripMenuItem.Text     = "&Upload History";
         this.uploadHistoryToolStripMenuItem.Click   += new System.EventHandler(this.uploadHistoryMenuItem_Click);

         // 
         // toolStripSeparator2
         // 
         this.toolStripSeparator2.Name = "toolStripSeparator2";
         this.toolStripSeparator2.Size = new System.Drawing.Size(150, 6);

         // 
         // cancelToolStripMenuItem
         // 
         this.cancelToolStripMenuItem.Enabled = false;
         this.cancelToolStripMenuItem.Name = "cancelToolStripMenuItem";
         this.cancelToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
         this.cancelToolStripMenuItem.Text = "&Cancel Sync";
         this.cancelToolStripMenuItem.Click += new System.EventHandler(this.cancelSyncMenuItem_Click);

         // 
         // toolsMenu
         // 
         this.toolsMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.configureRemovableMediaToolStripMenuItem,
            this.toolStripSeparator4,
            this.toolsMenuItemOptions});
         this.toolsMenu.Name = "toolsMenu";
         this.toolsMenu.Size = new System.Drawing.Size(48, 20);
         this.toolsMenu.Text = "&Tools";

         // 
         // configureRemovableMediaToolStripMenuItem
         // 
         this.configureRemovableMediaToolStripMenuItem.Name = "configureRemovableMediaToolStripMenuItem";
         this.configureRemovableMediaToolStripMenuItem.Size = new System.Drawing.Size(237, 22);
         this.configureRemovableMediaToolStripMenuItem.Text = "&Configure Removable Media ...";
         this.configureRemovableMediaToolStripMenuItem.Click += new System.EventHandler(this.configureRemovableMediaToolStripMenuItem_Click);

         // 
         // toolStripSeparator4
         // 
         this.toolStripSeparator4.Name = "toolStripSeparator4";
         this.toolStripSeparator4.Size = new System.Drawing.Size(234, 6);

         // 
         // toolsMenuItemOptions
         // 
         this.toolsMenuItemOptions.Name = "toolsMenuItemOptions";
         this.toolsMenuItemOptions.Size = new System.Drawing.Size(237, 22);
         this.toolsMenuItemOptions.Text = "&Options";
         this.toolsMenuItemOptions.Click += new System.EventHandler(this.toolsMenuItemOptions_Click);

         // 
         // helpMenu
         // 
         this.helpMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpMenuItemAbout});
         this.helpMenu.Name = "helpMenu";
         this.helpMenu.Size = new System.Drawing.Size(44, 20);
         this.helpMenu.Text = "&Help";

         // 
         // helpMenuItemAbout
         // 
         this.helpMenuItemAbout.Name = "helpMenuItemAbout";
         this.helpMenuItemAbout.Size = new System.Drawing.Size(116, 22);
         this.helpMenuItemAbout.Text = "&About...";
         this.helpMenuItemAbout.Click += new System.EventHandler(this.helpMenuItemAbout_Click);

         // 
         // statusBar
         // 
         this.statusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusBarItemOverall,
            this.statusBarItemDevices,
            this.statusBarItemEject,
            this.statusBarItemDriveStatus,
            this.statusBarItemProgress});
         this.statusBar.Location = new System.Drawing.Point(0, 501);
         this.statusBar.Name = "statusBar";
         this.statusBar.Size = new System.Drawing.Size(913, 23);
         this.statusBar.TabIndex = 2;

         // 
         // statusBarItemOverall
         // 
         this.statusBarItemOverall.AutoSize = false;
         this.statusBarItemOverall.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
         this.statusBarItemOverall.Margin = new System.Windows.Forms.Padding(0, 3, 20, 2);
         this.statusBarItemOverall.Name = "statusBarItemOverall";
         this.statusBarItemOverall.Size = new System.Drawing.Size(150, 18);
         this.statusBarItemOverall.Text = "Waiting ...";
         this.statusBarItemOverall.TextAlign = System.Drawing.ContentAlignment.BottomLeft;

         // 
         // statusBarItemDevices
         // 
         this.statusBarItemDevices.Image                = ((System.Drawing.Image)(Pelratec.BasisTransport.Properties.Resources.redx));
         this.statusBarItemDevices.ImageTransparentColor  = System.Drawing.Color.Magenta;
         this.statusBarItemDevices.Name                 = "statusBarItemDevices";
         this.statusBarItemDevices.Padding              = new System.Windows.Forms.Padding(0, 0, 5, 0);
         this.statusBarItemDevices.Size                 = new System.Drawing.Size(150, 21);
         this.statusBarItemDevices.Text                 = "No Devices Detected";

         this.statusBarItemDevices.Click += new System.EventHandler(this.statusBarItemDevices_Click);

         // 
         // statusBarItemEject
         //
         this.statusBarItemEject.DisplayStyle             = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         this.statusBarItemEject.ImageTransparentColor    = System.Drawing.Color.Magenta;
         this.statusBarItemEject.Image                    = ((System.Drawing.Image)(resources.GetObject("statusBarItemEject.Image")));
         this.statusBarItemEject.Name                     = "statusBarItemEject";
         this.statusBarItemEject.ShowDropDownArrow        = false;
         this.statusBarItemEject.Size                     = new System.Drawing.Size(20, 21);
         this.statusBarItemEject.Text                     = "Eject";

         this.statusBarItemEject.Click += new System.EventHandler(this.Eject_Click);

         // 
         // statusBarItemDriveStatus
         //
         this.statusBarItemDriveStatus.AutoSize = false;
         this.statusBarItemDriveStatus.Margin = new System.Windows.Forms.Padding(0, 3, 20, 2);
         this.statusBarItemDriveStatus.Name = "statusBarItemDriveStatus";
         this.statusBarItemDriveStatus.Padding   = new System.Windows.Forms.Padding(10, 0, 0, 0);
         this.statusBarItemDriveStatus.Size      = new System.Drawing.Size(300, 18);
         this.statusBarItemDriveStatus.TextAlign = System.Drawing.ContentAlignment.BottomLeft;

         // 
         // statusBarItemProgress
         // 
         this.statusBarItemProgress.Name = "statusBarItemProgress";
         this.statusBarItemProgress.Size = new System.Drawing.Size(109, 17);


         // 
         // statusTextBox
         // 
         this.statusTextBox.Dock          = System.Windows.Forms.DockStyle.Fill;
         this.statusTextBox.Location      = new System.Drawing.Point(0, 24);
         this.statusTextBox.Multiline     = true;
         this.statusTextBox.Name          = "statusTextBox";
         this.statusTextBox.ScrollBars    = System.Windows.Forms.ScrollBars.Both;
         this.statusTextBox.Size          = new System.Drawing.Size(913, 477);
         this.statusTextBox.TabIndex      = 3;
         this.statusTextBox.WordWrap      = false;
         // 
         // bgwDriveStatus
         //
         this.bgwDriveStatus.WorkerSupportsCancellation  = true;
         this.bgwDriveStatus.DoWork                     += new System.ComponentModel.DoWorkEventHandler(this.bgwDriveStatus_DoWork);

         // 
         // bgwSyncMonitor
         //
         this.bgwSyncMonitor.WorkerSupportsCancellation  = true;
         this.bgwSyncMonitor.DoWork                     += new System.ComponentModel.DoWorkEventHandler(this.bgwSyncMonitor_DoWork);

         // 
         // bgwMobileDeviceStatus
         //
         this.bgwMobileDeviceStatus.WorkerSupportsCancellation = true;

         // 
         // iconImageList
         //
         this.iconImageList.ImageStream       = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("iconImageList.ImageStream")));
         this.iconImageList.TransparentColor  = System.Drawing.Color.Transparent;
         this.iconImageList.Images.SetKeyName(0, MainForm.IMAGE_EJECT);
         this.iconImageList.Images.SetKeyName(1, MainForm.IMAGE_EJECTGLOW);
         this.iconImageList.Images.SetKeyName(2, MainForm.IMAGE_FOLDER);
         this.iconImageList.Images.SetKeyName(3, MainForm.IMAGE_MOBILE);
         this.iconImageList.Images.SetKeyName(4, MainForm.IMAGE_THUMBDRIVE);
         this.iconImageList.Images.SetKeyName(5, MainForm.IMAGE_REDX);

         //
         // timerAnimateEject
         //
         this.timerAnimateEject.Enabled = true;
         this.timerAnimateEject.Interval = 500;
         this.timerAnimateEject.Tick += new System.EventHandler(this.timer_AnimateEject);

         // 
         // MainForm
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(913, 524);
         this.Controls.Add(this.statusTextBox);
         this.Controls.Add(this.statusBar);
         this.Controls.Add(this.mainMenu);
         this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
         this.MainMenuStrip = this.mainMenu;
         this.MinimumSize = new System.Drawing.Size(400, 300);
         this.Name = "MainForm";
         this.Text = "BEST Transport Tray";
         this.Load += new System.EventHandler(this.MainForm_Load);
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
         this.Resize += new System.EventHandler(this.MainForm_Resize);
         this.trayContextMenu.ResumeLayout(false);
         this.mainMenu.ResumeLayout(false);
         this.mainMenu.PerformLayout();
         this.statusBar.ResumeLayout(false);
         this.statusBar.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      /// <summary>
      /// Handler for Configuration.ErrorOccurred, subscribed in the constructor. It shows the
      /// exception message and, when present, the inner exception's message; without an inner
      /// exception the second slot is left empty.
      /// </summary>
      public void Config_ErrorOccurred(System.Exception ex)
      {
         MessageBox.Show(
            string.Format("An error has occurred that may prevent the application from working properly:\n\n{0}\n\n{1}",
                              ex.Message,
                              (ex.InnerException != null ? ex.InnerException.Message : "")),
            "Error",
            MessageBoxButtons.OK,
            MessageBoxIcon.Error);
      }

      #region Data
      /// <summary>
      /// Mirrors SyncToMobileDevice as last applied. toolsMenuItemOptions_Click compares it with
      /// the configuration to decide whether the RAPI handlers must be attached or detached.
      /// </summary>
      private bool m_autoDetectMobile = false;
      private RAPI m_commMobile     = null;
      private bool m_isSyncInProgress  = false;

      /// <summary>
      /// The two target state machines. Event handlers and menu clicks set request values such as
      /// ActivateRequested, EjectRequested or DisconnectWithoutEject, and bgwDriveStatus_DoWork
      /// acts on them. SetupDeviceMenu and timer_AnimateEject read them for display.
      /// </summary>
      private MobileDeviceStatus m_mobileDeviceStatus = MobileDeviceStatus.Inactive;
      private DirectoryStatus    m_directoryStatus    = DirectoryStatus.Inactive;

      /// <summary>
      /// Whether each target can be reached right now, apart from whether it is active. The drive
      /// loop refreshes the directory flag on each pass, and the ActiveSync handlers and setup code
      /// set the mobile flag.
      /// </summary>
      private bool m_isMobileDeviceAvailable = false;
      private bool m_isDirectoryAvailable    = false;
      /// <summary>
      /// Set after the options dialog returns OK. The drive loop's directory-active branch reads it
      /// to reactivate the directory once with the new settings, then clears it.
      /// </summary>
      private bool m_optionsHaveChanged      = false;

      /// <summary>
      /// Counts consecutive mismatches reported by Comm. UpdateCommDeviceStatus logs only when the
      /// count reaches 2 and resets it on a match.
      /// </summary>
      private int m_commErrorCount = 0;

      /// <summary>
      /// Flips on every eject-timer tick while the device holds new data; it picks the plain or the
      /// glowing image.
      /// </summary>
      private bool m_ejectIsGlowing = false;

      /// <summary>
      /// Holds the disconnect-without-eject dialog while the drive loop shows it, so
      /// ActiveSync_Active can tell it the device came back. It is null at all other times.
      /// </summary>
      private EjectMobileDeviceForm m_frmEjectMobileDevice = null;
      /// <summary>
      /// Single notice window reused by ShowMessage; null when none is open.
      /// </summary>
      private MessageForm m_frmMessage = null;
      #endregion



      /// <summary>
      /// Constructor
      /// </summary>
      public MainForm()
      {
         InitializeComponent();

         // One configuration object shared across this form. The drive loop and the activation
         // methods write the active sync path into it and save it.
         this.m_config = Configuration.GetInstance();

         this.m_config.ErrorOccurred += new Configuration.ConfigurationErrorEventHandler(Config_ErrorOccurred);

         // Set before the window is made: Mono makes the window again when this changes, and
         // the Comm events that Load starts Invoke on it.
         ShowInTaskbar = !m_config.MinimizeOnStartup;
      }

      /// <summary>
      /// Adds text to the status log window
      /// </summary>
      /// <param name="source">The source of the status</param>
      /// <param name="text">The status text</param>
      public void AddStatus(string source, string text)
      {
         // Each log line holds the local time to the millisecond, the source in brackets, then the
         // text. For example, AddStatus("COMM", "Online") appends a line that ends in "[COMM]>
         // Online".
         string datetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
         string log      = string.Format("{0} [{1}]> {2}", datetime, source, text);

         // Callers off the UI thread reach this method through Invoke with AddStatusTextDelegate.
         statusTextBox.AppendText(log + Environment.NewLine);
      }

      /// <summary>
      /// Runs on the UI thread via Comm_ConnectionStatusChanged. Both upload-history items are
      /// enabled only while Comm reports Connected. UpdateTransferStatus also toggles the same two
      /// items, so whichever of the two runs last decides their state.
      /// </summary>
      public void UpdateCommStatus(Comm.ConnectionStatus status, string statusText, Color textForeColor, Color textBackColor)
      {
         this.statusBarItemOverall.BackColor  = textBackColor;
         this.statusBarItemOverall.ForeColor  = textForeColor;
         this.statusBarItemOverall.Text       = statusText;

         if (status == Comm.ConnectionStatus.Connected)
         {
            this.uploadHistoryToolStripMenuItem.Enabled  = true;
            this.uploadHistoryToolStripMenuItem1.Enabled = true;
         }
         else
         {
            this.uploadHistoryToolStripMenuItem.Enabled  = false;
            this.uploadHistoryToolStripMenuItem1.Enabled = false;
         }
      }

      /// <summary>
      /// Cross-checks what Comm reports against the active target in the configuration. A directory
      /// target must match Comm on the autodetect flag and on the path, compared without regard to
      /// case. When everything matches and the path is new, the path is logged once.
      /// </summary>
      public void UpdateCommDeviceStatus(bool ready, bool autodetect, string path)
      {
         string error = "";

         // Checks run only while some target is active. With nothing active, error stays empty and
         // the mismatch count below is reset.
         if (((this.m_directoryStatus == DirectoryStatus.Active) || (this.m_mobileDeviceStatus == MobileDeviceStatus.Active) || (this.m_mobileDeviceStatus == MobileDeviceStatus.ActiveWithNewData)))
         {
            if (ready)
            {
               if (this.m_directoryStatus == DirectoryStatus.Active)
               {
                  if (autodetect != m_config.DetectRemovableMedia)
                  {
                     error = string.Format("ERROR: Settings mismatch - Comm is {0} and Tray is {1}",
                                             (autodetect ? "autodetect" : "not autodetect"),
                                             (m_config.DetectRemovableMedia ? "autodetect" : "not autodetect"));
                  }
                  else if (path.ToUpper() != m_config.SyncPath.ToUpper())
                  {
                     error = string.Format("ERROR: Settings mismatch - Comm sync path is {0} and Tray sync path is {1}",
                                             path,
                                             m_config.SyncPath);
                  }
                  else if (this.m_lastCommSyncPath != path)
                  {
                     this.Comm_StatusMessageAdded(string.Format("Sync path is {0}", path));
                     this.m_lastCommSyncPath = path;
                  }
               }
               else
               {
                  // Mobile branch: Comm must not autodetect, and its path must equal the
                  // configured SyncPath, which ActivateMobileDevice sets to MobileSyncPath.
                  if (autodetect)
                  {
                     error = "ERROR: Settings mismatch - Comm is set to autotdetect but Tray is set for mobile device.";
                  }
                  else if (path.ToUpper() != m_config.SyncPath.ToUpper())
                  {
                     error = string.Format("ERROR: Settings mismatch - Comm sync path is {0} and Tray sync path is {1}",
                                             path,
                                             m_config.SyncPath);
                  }
                  else if (this.m_lastCommSyncPath != path)
                  {
                     this.Comm_StatusMessageAdded(string.Format("Sync path is {0}", path));
                     this.m_lastCommSyncPath = path;
                  }
               }
            }
            else
            {
               error = string.Format("ERROR: Comm does not detect available device (autodetect: {0}, path: {1})",
                                       (autodetect ? "on" : "off"),
                                       path);
            }
         }

         // An error is reported only on the second mismatch in a row. Three mismatching calls log
         // once, on the second call. A matching call resets the count, so a later pair of
         // mismatches logs again.
         if (error.Length > 0)
         {
            this.m_commErrorCount += 1;

            if (this.m_commErrorCount == 2)
            {
               this.Comm_StatusMessageAdded(error);

            }
         }
         else
         {
            this.m_commErrorCount = 0;
         }
      }

      public void UpdateTransferMode(string mode)
      {
      }

      /// <summary>
      /// Shows a notice in the one shared MessageForm, creating it on first use and otherwise
      /// replacing its text and image. With displayTime 0 the form stays open. The drive loop shows
      /// "Ejecting ..." that way, then a follow-up with 3 replaces the text in the same form.
      /// </summary>
      public void ShowMessage(string message, MessageForm.MessageImage msgImage, int displayTime)
      {
         if (this.m_frmMessage == null)
         {
            this.m_frmMessage = new MessageForm(message, msgImage);
            this.m_frmMessage.Show();
         }
         else
         {
            this.m_frmMessage.SetMessage(message, msgImage);
         }

         // A positive displayTime sleeps that many seconds on the calling thread (3 means a
         // three-second pause). The form is then closed and the field cleared, so the next call
         // opens a new form.
         if (displayTime > 0)
         {
            Thread.Sleep(displayTime * 1000);

            this.m_frmMessage.Close();
            this.m_frmMessage = null;
            
         }
      }

      /// <summary>
      /// Maps a DeviceStatus from the drive loop onto the upload-history items and the drive-status
      /// label, then rebuilds the device button. Upload is enabled only in the three Ready states.
      /// </summary>
      public void UpdateTransferStatus(DeviceStatus deviceStatus)
      {
         switch (deviceStatus)
         {
            case DeviceStatus.NoDevices:
            case DeviceStatus.MobileNotReady:
            case DeviceStatus.ThumbNotReady:
            case DeviceStatus.DiskFileNotReady:
            case DeviceStatus.Error:
            {
               // Any failed or not-ready state clears the active target from the configuration and
               // sets both state machines back to Inactive; a mobile device in the Ejected state
               // keeps that state.
               this.DeactivateAllDevices();

               uploadHistoryToolStripMenuItem.Enabled  = false;
               uploadHistoryToolStripMenuItem1.Enabled = false;
               break;
            }
            case DeviceStatus.MobileActivating:
            case DeviceStatus.MobileEjecting:
            {
               uploadHistoryToolStripMenuItem.Enabled  = false;
               uploadHistoryToolStripMenuItem1.Enabled = false;
               break;
            }
            case DeviceStatus.MobileReady:
            case DeviceStatus.ThumbReady:
            case DeviceStatus.DiskFileReady:
            {
               uploadHistoryToolStripMenuItem.Enabled  = true;
               uploadHistoryToolStripMenuItem1.Enabled = true;
              break;
            }
            case DeviceStatus.TransferInProgress:
            {
               uploadHistoryToolStripMenuItem.Enabled  = false;
               uploadHistoryToolStripMenuItem1.Enabled = false;
               break;
            }
         }

         // With no devices, the label shows which targets are configured instead of the generic
         // text.
         if (deviceStatus == DeviceStatus.NoDevices)
         {
            this.statusBarItemDriveStatus.Text     = this.ConfiguredDeviceText;
         }
         else
         {
            this.statusBarItemDriveStatus.Text     = this.DeviceStatusDescription[(int)deviceStatus];
         }

         // Refreshes the device button and drop-down, because the deactivation above may have
         // changed both state machines.
         this.SetupDeviceMenu();
      }

      /// <summary>
      /// Lists the primary target first and the secondary after "/". SYNC_PRIMARY_MOBILE makes
      /// the mobile device primary, and any other value makes the file target primary. For
      /// example, both enabled, mobile primary and removable detection on give
      /// "Mobile Device/Auto Detect".
      /// </summary>
      private string ConfiguredDeviceText
      {
         // Traces: file target only, fixed path and primary not mobile gives "Fixed Path". The
         // same settings with SYNC_PRIMARY_MOBILE but mobile sync off leave primaryText empty and
         // give "/Fixed Path". With both targets off the result is an empty string.
         get
         {
            string primaryText      = "";
            string secondaryText    = "";
            string combinedText     = "";

            if (m_config.SyncToFile)
            {
               string fileDescription = Devices[(int)DeviceTypes.FixedPath].text;

               if (m_config.FileSyncDetectRemovableMedia)
               {
                  fileDescription = Devices[(int)DeviceTypes.ThumbDrive].text;
               }

               if (this.m_config.PrimarySyncOption != Configuration.SYNC_PRIMARY_MOBILE)
               {
                  primaryText = fileDescription;
               }
               else
               {
                  secondaryText = fileDescription;
               }
            }

            if (m_config.SyncToMobileDevice)
            {
               if (this.m_config.PrimarySyncOption == Configuration.SYNC_PRIMARY_MOBILE)
               {
                  primaryText = Devices[(int)DeviceTypes.MobileDevice].text;
               }
               else
               {
                  secondaryText = Devices[(int)DeviceTypes.MobileDevice].text;
               }
            }

            combinedText        =  primaryText;

            // The slash is added only when there is a secondary target, so a lone primary shows
            // without it.
            if (secondaryText.Trim().Length > 0)
            {
               combinedText     += "/" + secondaryText;
            }

            return combinedText;
         }
      }

      private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
      {
         PrepareForShutdown();
      }

      /// <summary>
      /// Shared by FormClosing and File &gt; Exit. CancelAsync only sets a flag on each worker;
      /// each one stops at its next loop check. Closing m_singleton releases this instance's handle
      /// on the singleton event.
      /// </summary>
      private void PrepareForShutdown()
      {
         // The tray icon is hidden before it is disposed, so its tray entry disappears.
         this.trayIcon.Visible = false;
         this.trayIcon.Dispose();

      // Close the communications object to kill the listener and communication threads.
         if (this.m_comm != null)
         {
            this.m_comm.Cancel();
         }

         if (this.bgwSyncMonitor.IsBusy)
         {
            this.bgwSyncMonitor.CancelAsync();
         }

         if (this.bgwDriveStatus.IsBusy)
         {
            this.bgwDriveStatus.CancelAsync();
         }

         if (this.m_singleton != null)
         {
            this.m_singleton.Close();
         }

         // When file sync is enabled, the saved configuration is left pointing at the configured
         // file path. Otherwise it is cleared, which replaces any mobile copy path that
         // ActivateMobileDevice stored.
         if (this.m_config.SyncToFile)
         {
            this.ActivateDirectory(this.m_config.FileSyncPath, this.m_config.FileSyncDatabaseFilename, this.m_config.FileSyncDetectRemovableMedia);
         }
         else
         {
            this.DeactivateAllDevices();
         }
      }

      private void MainForm_Load(object sender, EventArgs e)
      {
         // Mono raises Load again when a hidden form whose handle was recreated (by the
         // ShowInTaskbar change) is shown. The load runs once per window.
         if (this.m_singleton != null)
         {
            return;
         }

         //
         // See if we're already running.
         //
         try
         {
            // OpenExisting succeeds only if another instance already created the event, so this
            // instance hides itself and exits. The handle kept in m_singleton also makes any
            // repeated Load return early. When no instance exists, the call throws and the catch
            // below does the real start-up.
            this.m_singleton = EventWaitHandle.OpenExisting(MainForm.EVENT_TRAY_SINGLETON_NAME, System.Security.AccessControl.EventWaitHandleRights.FullControl);

            this.Hide();
            Application.Exit();
         }
         catch (WaitHandleCannotBeOpenedException)
         {
            //
            // We are the only instance running, so continue loading.
            //
            this.m_singleton = new EventWaitHandle(true, EventResetMode.ManualReset, MainForm.EVENT_TRAY_SINGLETON_NAME);


            //
            // Create the communication object and attach its event handlers to our methods
            //
            this.m_comm = new Comm();

            // Handlers are attached before m_comm.Start() further down, so events raised once Comm
            // starts reach the form.
            this.m_comm.StatusChanged        += new Comm.StatusChangedHandler(Comm_ConnectionStatusChanged);
            this.m_comm.StatusMessageAdded   += new Comm.StatusMessageHandler(Comm_StatusMessageAdded);

            this.m_comm.SyncBegin            += new Comm.SyncBeginHandler(Comm_SyncBegin);
            this.m_comm.SyncStep             += new Comm.SyncStepHandler(Comm_SyncStep);
            this.m_comm.SyncEnd              += new Comm.SyncEndHandler(Comm_SyncEnd);

            this.m_comm.DeviceStatus         += new Comm.DeviceStatusHandler(Comm_DeviceStatus);

            //
            // Reset the UI
            trayIcon.Icon = Icon.FromHandle(((Bitmap)this.trayIconImageList.Images[0]).GetHicon());
            trayIcon.Visible  = true;

            this.statusTextBox.Text       = "";
            this.statusBarItemProgress.Visible  = false;

            //
            // Should we minimize at startup?
            //
            if (m_config.MinimizeOnStartup)
            {
               this.Hide();
            }

            // Each item stores its DeviceTypes in Tag for DeviceMenuItem_Click and takes its image
            // from iconImageList, using the key held in Devices.
            this.m_menuItemThumbDrive = new ToolStripMenuItem(
               Devices[(int)DeviceTypes.ThumbDrive].text,
               this.iconImageList.Images[Devices[(int)DeviceTypes.ThumbDrive].imageListKey]);
            this.m_menuItemThumbDrive.Tag       = DeviceTypes.ThumbDrive;
            this.m_menuItemThumbDrive.Click    += new EventHandler(this.DeviceMenuItem_Click);

            this.m_menuItemMobile = new ToolStripMenuItem(
               Devices[(int)DeviceTypes.MobileDevice].text, 
               this.iconImageList.Images[Devices[(int)DeviceTypes.MobileDevice].imageListKey]);
            this.m_menuItemMobile.Tag       = DeviceTypes.MobileDevice;
            this.m_menuItemMobile.Click    += new EventHandler(this.DeviceMenuItem_Click);

            this.m_menuItemFixedPath = new ToolStripMenuItem(
               Devices[(int)DeviceTypes.FixedPath].text, 
               this.iconImageList.Images[Devices[(int)DeviceTypes.FixedPath].imageListKey]);
            this.m_menuItemFixedPath.Tag       = DeviceTypes.FixedPath;
            this.m_menuItemFixedPath.Click    += new EventHandler(this.DeviceMenuItem_Click);

            //
            // Start the communications (this will start the listener and communications
            // task in separate threads.
            //
            this.m_comm.Start();

            //
            // Start the Active Sync monitor if necessary
            //
            this.m_autoDetectMobile = this.m_config.SyncToMobileDevice;

            // RAPI is set up only when mobile sync is enabled. A device already connected at
            // start-up is marked available, so the first drive-loop pass can activate it.
            if (m_autoDetectMobile)
            {
               this.SetupMobileCommunication(this.m_autoDetectMobile);

               // m_commMobile stays null when RAPI could not be created.
               if (this.m_commMobile != null && this.m_commMobile.DevicePresent)
               {
                  this.m_isMobileDeviceAvailable = true;
               }
            }

            //
            // Start the sync monitor and drive monitor
            //
            this.bgwSyncMonitor.RunWorkerAsync();
            // Started last, after Comm, RAPI and the menu items exist, because each pass may call
            // SetupDeviceMenu or ActivateMobileDevice.
            this.bgwDriveStatus.RunWorkerAsync();
         }
      }

      /// <summary>
      /// Only records the request. bgwDriveStatus_DoWork carries it out on its next pass, within
      /// about a second.
      /// </summary>
      private void DeviceMenuItem_Click(object sender, EventArgs e)
      {
         ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
         DeviceTypes deviceType     = (DeviceTypes)menuItem.Tag;

         switch (deviceType)
         {
            case DeviceTypes.ThumbDrive:
            case DeviceTypes.FixedPath:
            {
               this.m_directoryStatus = DirectoryStatus.ActivateRequested;
               break;
            }
            case DeviceTypes.MobileDevice:
            {
               this.m_mobileDeviceStatus = MobileDeviceStatus.ActivateRequested;
               break;
            }
         }
      }

      /// <summary>
      /// ActiveSync connect callback. If the device was pulled with unsaved changes and the eject
      /// dialog is still open, the dialog is told the device came back. Otherwise activation is
      /// requested for the drive loop.
      /// </summary>
      private void ActiveSync_Active()
      {
         if (this.m_commMobile.DevicePresent)
         {
            this.m_isMobileDeviceAvailable = true;

            if ((this.m_mobileDeviceStatus == MobileDeviceStatus.DisconnectWithoutEject) && (this.m_frmEjectMobileDevice != null))
            {
               this.m_frmEjectMobileDevice.MobileDeviceReconnected();
            }
            else
            {
               this.m_mobileDeviceStatus = MobileDeviceStatus.ActivateRequested;
            }
         }
      }

      /// <summary>
      /// ActiveSync disconnect callback. A device removed while it holds new data moves to
      /// DisconnectWithoutEject, which makes the drive loop open EjectMobileDeviceForm. In every
      /// other state the device just becomes Inactive.
      /// </summary>
      private void ActiveSync_Disconnect()
      {
         this.m_isMobileDeviceAvailable = false;

         if (this.m_mobileDeviceStatus == MobileDeviceStatus.ActiveWithNewData)
         {
            this.m_mobileDeviceStatus = MobileDeviceStatus.DisconnectWithoutEject;
         }
         else
         {
            this.m_mobileDeviceStatus = MobileDeviceStatus.Inactive;
         }
      }

      /// <summary>
      /// Minimizing sends the window to the tray: it is hidden and loses its taskbar button.
      /// trayIcon_DoubleClick and the tray Show item reverse this.
      /// </summary>
      private void MainForm_Resize(object sender, EventArgs e)
      {
         if (this.WindowState == FormWindowState.Minimized)
         {
            this.Hide();
            ShowInTaskbar = false;
         }
      }

      /// <summary>
      /// Runs the shutdown steps itself before exiting.
      /// </summary>
      private void fileMenuItemExit_Click(object sender, EventArgs e)
      {
         PrepareForShutdown();
         Application.Exit();
      }

      private void helpMenuItemAbout_Click(object sender, EventArgs e)
      {
         AboutBox aboutForm = new AboutBox();
         aboutForm.ShowDialog();
      }

      private void trayIcon_DoubleClick(object sender, MouseEventArgs e)
      {
         // Restores only when the window is hidden to the tray.
         // ShowInTaskbar goes first: under Mono the hidden window can still be minimized, and
         // showing it first raises Resize, which would hide it again.
         if (!ShowInTaskbar)
         {
            ShowInTaskbar     = true;
            this.Show();
            WindowState       = FormWindowState.Normal;
         }
      }
      
      /// <summary>
      /// Application.Exit raises FormClosing on the open form, which is how this path reaches
      /// PrepareForShutdown.
      /// </summary>
      private void trayIconMenuExit_Click(object sender, EventArgs e)
      {
         Application.Exit();
      }

      /// <summary>
      /// Unlike the double-click handler, this restores the window in every case and then gives it
      /// focus.
      /// </summary>
      private void trayIconMenuShow_Click(object sender, EventArgs e)
      {
         ShowInTaskbar     = true;
         this.Visible      = true;
         WindowState       = FormWindowState.Normal;

         this.Focus();
      }

      /// <summary>
      /// Runs on a worker thread until cancelled. Each tray image-list entry is turned into an Icon
      /// once, then the icons are cycled every 175 ms; ten entries make a full cycle of 1.75 s. The
      /// icon in place at the start is put back when the loop ends.
      /// </summary>
      private void bgwTrayIconAnimator_DoWork(object sender, DoWorkEventArgs e)
      {

         BackgroundWorker worker    = (BackgroundWorker)sender;
         Icon defaultIcon           = this.trayIcon.Icon;

         List<Icon> animList        = new List<Icon>(this.trayIconImageList.Images.Count);

         for (int i = 0; i < this.trayIconImageList.Images.Count; i++)
         {
            animList.Add(Icon.FromHandle(((Bitmap)this.trayIconImageList.Images[i]).GetHicon()));
         }

         int index = 0;

         // As a do-while loop, it shows at least one frame even if cancellation was already
         // requested.
         do
         {
            this.trayIcon.Icon = animList[index];
            index++;

            if (index >= animList.Count)
            {
               index = 0;
            }

            Thread.Sleep(175);
         }
         while (!worker.CancellationPending);

         this.trayIcon.Icon = defaultIcon;
      }

      #region Comm event handlers *************************************************

      /// <summary>
      /// Called from Comm's StatusChanged. Only Error gets special colours, white on red. Error and
      /// unknown statuses clear the in-progress flag, Disconnected clears it only when the animator
      /// was running, and Connected leaves it alone. The status-bar update is then handed to the UI
      /// thread.
      /// </summary>
      private void Comm_ConnectionStatusChanged(Comm.ConnectionStatus status)
      {
         Color foreColor = this.statusBar.ForeColor;
         Color backColor = this.statusBar.BackColor;
         String statusText = "";

         switch (status)
         {
            case Comm.ConnectionStatus.Connected:
            {
               statusText = "Online";
               break;
            }
            case Comm.ConnectionStatus.Disconnected:
            {
               statusText = "Offline";

               if (this.bgwTrayIconAnimator.IsBusy)
               {
                  this.bgwTrayIconAnimator.CancelAsync();
                  this.m_isSyncInProgress = false;
               }
               break;
            }
            case Comm.ConnectionStatus.Error:
            {
               statusText     = "ERROR";
               foreColor      = Color.White;
               backColor      = Color.Red;
               this.m_isSyncInProgress = false;
               break;
            }
            default:
            {
               statusText = "Initializing ...";
               this.m_isSyncInProgress = false;
               break;
            }
         }

         // Invoke blocks this thread until UpdateCommStatus has finished on the UI thread.
         this.Invoke(new UpdateCommStatusDelegate(this.UpdateCommStatus), new object[] { status, statusText, foreColor, backColor });
      }

      /// <summary>
      /// Forwards Comm's device report to UpdateCommDeviceStatus on the UI thread.
      /// </summary>
      private void Comm_DeviceStatus(bool ready, bool autodetect, string path)
      {
         this.Invoke(new UpdateCommDeviceStatusDelegate(this.UpdateCommDeviceStatus), new object[] { ready, autodetect, path });
      }

      /// <summary>
      /// Also called directly by UpdateCommDeviceStatus on the UI thread; Invoke from the owning
      /// thread runs the delegate at once.
      /// </summary>
      private void Comm_StatusMessageAdded(string message)
      {
         this.Invoke(new AddStatusTextDelegate(this.AddStatus), new object[] { "COMM", message });
      }

      /// <summary>
      /// Hides the bar and zeroes it, so the next ProgressBarStart begins from an empty bar.
      /// </summary>
      private void ProgressBarEnd()
      {
         this.statusBarItemProgress.Visible = false;
         this.statusBarItemProgress.Value = 0;
      }

      /// <summary>
      /// A numSteps of -1 gives a 0 to 10 range; any other value becomes the maximum directly.
      /// </summary>
      private void ProgressBarStart(int numSteps)
      {
         this.statusBarItemProgress.Minimum  = 0;
         this.statusBarItemProgress.Maximum  = (numSteps == -1 ? 10 : numSteps);
         this.statusBarItemProgress.Value    = 0;
         this.statusBarItemProgress.Visible  = true;
      }

      /// <summary>
      /// A stepNum of -1 advances the bar by its Step. Other values are placed modulo Maximum: with
      /// Maximum 10, step 13 shows 3 and step 10 shows an empty bar.
      /// </summary>
      private void ProgressBarStep(int stepNum)
      {
         if (stepNum == -1)
         {
            this.statusBarItemProgress.PerformStep();
         }
         else
         {
            this.statusBarItemProgress.Value = (stepNum % this.statusBarItemProgress.Maximum);
         }
      }

      /// <summary>
      /// Called from the drive loop after the eject dialog when the device is kept. It brings a
      /// minimized window back and activates it, and does nothing if the window is not minimized.
      /// </summary>
      private void ShowMainWindow()
      {
         if (this.WindowState == FormWindowState.Minimized)
         {
            this.Show();
            ShowInTaskbar     = true;
            WindowState       = FormWindowState.Normal;
            Activate();
         }
      }

      /// <summary>
      /// Called by both the sync monitor and the Comm sync handlers, so it may run while the
      /// animation is already going. The IsBusy check keeps RunWorkerAsync from being called on a
      /// busy worker, which it rejects. It also enables both cancel-sync items.
      /// </summary>
      private void TrayIconAnimationStart()
      {
         if (!this.bgwTrayIconAnimator.IsBusy)
         {
            this.bgwTrayIconAnimator.RunWorkerAsync();
         }

         cancelSyncToolStripMenuItem.Enabled    = true;
         cancelToolStripMenuItem.Enabled        = true;
      }

      /// <summary>
      /// CancelAsync only sets the flag, so the animator finishes its current frame before
      /// restoring the default icon. Both cancel-sync items are disabled at once.
      /// </summary>
      private void TrayIconAnimationStop()
      {
         if (this.bgwTrayIconAnimator.IsBusy)
         {
            this.bgwTrayIconAnimator.CancelAsync();
         }

         cancelSyncToolStripMenuItem.Enabled    = false;
         cancelToolStripMenuItem.Enabled        = false;
      }

      private void Comm_SyncBegin(int numSteps, string stepTitle)
      {
         try
         {
            this.m_isSyncInProgress = true;

            // A sync with at least one step means the host copy of the mobile database now differs
            // from the device. An eject is then needed before unplugging, and this state makes the
            // eject button glow. It is marked before the UI calls, so none of them can skip it.
            if ((this.m_mobileDeviceStatus == MobileDeviceStatus.Active) && (numSteps != 0))
            {
               this.m_mobileDeviceStatus = MobileDeviceStatus.ActiveWithNewData;
            }

            // A numSteps of -1 counts as non-zero in the check above, so an open-ended sync also
            // marks new data. The animation starts first, so the cancel items are enabled before
            // the balloon and the log entry appear.
            this.Invoke(new UpdateTrayIconDelegate(this.TrayIconAnimationStart), new object[] {  });

            this.Invoke(new ShowBalloonTipDelegate(trayIcon.ShowBalloonTip), new object[] { 1000, "BEST Transport", stepTitle, ToolTipIcon.Info });

            this.Invoke(new ProgressBarStartDelegate(this.ProgressBarStart), new object[] { numSteps });
            this.Invoke(new AddStatusTextDelegate(this.AddStatus), new object[] { "COMM", stepTitle });
         }
         catch (Exception)
         {

         }
      }

      /// <summary>
      /// Mirror of Comm_SyncBegin. Clearing the flag first lets the drive loop resume device checks
      /// on its next pass. The animation then stops, the bar is hidden and zeroed, and the title is
      /// logged. Exceptions are dropped.
      /// </summary>
      private void Comm_SyncEnd(string title)
      {
         try
         {
            this.m_isSyncInProgress = false;

            this.Invoke(new UpdateTrayIconDelegate(this.TrayIconAnimationStop), new object[] {  });

            this.Invoke(new ShowBalloonTipDelegate(trayIcon.ShowBalloonTip), new object[] { 1000, "BEST Transport", title, ToolTipIcon.Info });

            this.Invoke(new ProgressBarEndDelegate(this.ProgressBarEnd), null);
            this.Invoke(new AddStatusTextDelegate(this.AddStatus), new object[] { "COMM", title });
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Restarts the animation if it had stopped, shows the step as a balloon, moves the bar and
      /// logs the step name.
      /// </summary>
      private void Comm_SyncStep(int stepNum, string stepName)
      {
         try
         {
            this.Invoke(new UpdateTrayIconDelegate(this.TrayIconAnimationStart), new object[] {  });

            this.Invoke(new ShowBalloonTipDelegate(trayIcon.ShowBalloonTip), new object[] { 1000, "BEST Transport", stepName, ToolTipIcon.Info });

            this.Invoke(new ProgressBarStepDelegate(this.ProgressBarStep), new object[] { stepNum });
            this.Invoke(new AddStatusTextDelegate(this.AddStatus), new object[] { "COMM", stepName });
         }
         catch (Exception)
         {
            // ignore it
         }
      }

      #endregion *******************************************************

      private void editMenuItemSelectAll_Click(object sender, EventArgs e)
      {
         statusTextBox.SelectAll();
      }

      /// <summary>
      /// Copies only the selected log text, as Unicode text.
      /// </summary>
      private void editMenuItemCopy_Click(object sender, EventArgs e)
      {
         Clipboard.SetData(DataFormats.UnicodeText, statusTextBox.SelectedText);
      }

      /// <summary>
      /// The dialog is told whether a sync is running. After OK, the mobile setting is re-read from
      /// the configuration. If it changed, the RAPI handlers are attached or detached, and a
      /// connected device is marked available.
      /// </summary>
      private void toolsMenuItemOptions_Click(object sender, EventArgs e)
      {
         OptionsForm frmOptions    = new OptionsForm();

         frmOptions.TransferInProgress    = this.m_isSyncInProgress;

         DialogResult result = frmOptions.ShowDialog(this);

         if (result == DialogResult.OK)
         {
            if (this.m_autoDetectMobile != this.m_config.SyncToMobileDevice)
            {
               this.m_autoDetectMobile = this.m_config.SyncToMobileDevice;
               this.SetupMobileCommunication(this.m_autoDetectMobile);

               if (this.m_autoDetectMobile && this.m_commMobile != null && this.m_commMobile.DevicePresent)
               {
                  this.m_isMobileDeviceAvailable = true;
               }
            }
            
            // Lets the drive loop reapply the directory target with the new settings on its next
            // pass.
            this.m_optionsHaveChanged  = true;
            this.SetupDeviceMenu();
         }
      }

      /// <summary>
      /// Enabling creates RAPI once and keeps the object for later calls. If creation fails, a
      /// message is shown and m_commMobile stays null, which callers check. Disabling detaches both
      /// ActiveSync handlers and marks the device unavailable but keeps the object.
      /// </summary>
      private void SetupMobileCommunication(bool isEnabled)
      {
         //
         // Create the mobile device communications class
         //
         if (isEnabled)
         {
            if (this.m_commMobile == null) 
            {
               try
               {
                  this.m_commMobile = new RAPI();
               }
               catch
               {
                  MessageBox.Show("Mobile Device Communication is not available.");
                  return;
               }
            }

            // Handlers are added on each enabling call. Load calls this once, and the options path
            // calls it only when the setting flips.
            this.m_commMobile.ActiveSync.Active     += new ActiveHandler(this.ActiveSync_Active);
            this.m_commMobile.ActiveSync.Disconnect += new DisconnectHandler(this.ActiveSync_Disconnect);

            return;
         }

         if (this.m_commMobile != null)
         {
            this.m_commMobile.ActiveSync.Active -= new ActiveHandler(this.ActiveSync_Active);
            this.m_commMobile.ActiveSync.Disconnect -= new DisconnectHandler(this.ActiveSync_Disconnect);

            this.m_isMobileDeviceAvailable = false;
         }
      }

      private void configureRemovableMediaToolStripMenuItem_Click(object sender, EventArgs e)
      {
         ConfigureRemovableMediaForm removableForm = new ConfigureRemovableMediaForm();

         removableForm.ShowDialog();
      }

      /// <summary>
      /// Thread function to determine the status and state of the various drivers.
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void bgwDriveStatus_DoWork(object sender, DoWorkEventArgs e)
      {
         // Polls once a second until cancelled. Each pass takes one branch in priority order: sync
         // running, disconnected with unsaved data, eject requested, directory activation
         // requested, mobile activation requested, mobile active, directory active, nothing
         // active. Modal dialogs opened from here run on this worker thread, and polling pauses
         // until they close.
         BackgroundWorker worker    = (BackgroundWorker)sender;

         // Availability from the previous pass, used so a branch reacts when a target appears
         // rather than on every pass while it stays available.
         bool directoryWasAvailable = false;
         bool mobileWasAvailable    = false;

         string directoryFilePath   = "";

         // currentDeviceStatus keeps its value across passes when a branch leaves it unset.
         // Comparing it with lastDeviceStatus, both starting at Error, limits UI updates to real
         // changes.
         DeviceStatus currentDeviceStatus          = DeviceStatus.Error;
         DeviceStatus lastDeviceStatus             = DeviceStatus.Error;

         do
         {
            if (this.m_isSyncInProgress)
            {
               //
               // Drive access really sucks when someone is accessing it.
               // Don't even try to check the devices while a sync operation 
               // is in progress.
               //
               currentDeviceStatus = DeviceStatus.TransferInProgress;
            }
            else
            {
               // Also fills directoryFilePath with the removable root or the fixed path that was
               // found. When nothing is found, the previous path is left in place.
               this.m_isDirectoryAvailable = EvaluateDirectoryStatus(ref directoryFilePath);

               // A change in availability refreshes the drop-down straight away.
               if (this.m_isDirectoryAvailable != directoryWasAvailable)
               {
                  this.Invoke(new UpdateDeviceMenuDelegate(this.SetupDeviceMenu), null);
               }

               //
               // See if we have an Eject request that should take precedent.
               //
               if (this.m_mobileDeviceStatus == MobileDeviceStatus.DisconnectWithoutEject)
               {
                  // SetupDeviceMenu disables the device button and the main menu for
                  // DisconnectWithoutEject, so they stay disabled while the modal eject dialog is
                  // open.
                  this.Invoke(new UpdateDeviceMenuDelegate(this.SetupDeviceMenu), null);

                  this.m_frmEjectMobileDevice   = new EjectMobileDeviceForm();

                  // Cancel drops the device's unsaved-data state to Inactive. Any other result
                  // keeps it as ActiveWithNewData and brings the main window up.
                  if (this.m_frmEjectMobileDevice.ShowDialog() == DialogResult.Cancel)
                  {
                     this.m_mobileDeviceStatus = MobileDeviceStatus.Inactive;
                  }
                  else
                  {
                     this.m_mobileDeviceStatus = MobileDeviceStatus.ActiveWithNewData;
                     
                     this.Invoke(new ShowMainWindowDelegate(this.ShowMainWindow), null);
                  }

                  this.m_frmEjectMobileDevice = null;
                  
                  this.Invoke(new UpdateDeviceMenuDelegate(this.SetupDeviceMenu), null);
               }
               else if (this.m_mobileDeviceStatus == MobileDeviceStatus.EjectRequested)
               {
                  // The stop notice stays open (displayTime 0) while the database is copied to the
                  // device. On success it is replaced by a go notice that closes after 3 s; on
                  // failure the error is logged.
                  this.Invoke(new ShowMessageDelegate(this.ShowMessage), new Object[] {  
                     string.Format("Ejecting Mobile Device . . .{0}{0}Do NOT disconnect Mobile Device", Environment.NewLine),
                     MessageForm.MessageImage.IMAGE_STOP,
                     0 });

                  string errMsg  = "";

                  if (this.EjectMobileDevice(ref errMsg))
                  {
                     this.Invoke(new ShowMessageDelegate(this.ShowMessage), new Object[] {  
                        string.Format("Ejection is complete.{0}{0}You may now disconnect the Mobile Device.", Environment.NewLine),
                        MessageForm.MessageImage.IMAGE_GO, 
                        3 });
                  }
                  else
                  {
                     this.Invoke(new AddStatusTextDelegate(this.AddStatus), new object[] { "APP", errMsg });
                  }

                  // Ejected is set whatever the outcome, replacing the Inactive that a failed
                  // EjectMobileDevice leaves. The nothing-active branch does not reactivate an
                  // Ejected device.
                  this.m_mobileDeviceStatus = MobileDeviceStatus.Ejected;

                  // If a directory is reachable, its activation is queued for the next pass.
                  // Otherwise the label falls back to no devices.
                  if (this.m_isDirectoryAvailable)
                  {
                     this.m_directoryStatus = DirectoryStatus.ActivateRequested;
                  }
                  else
                  {
                     currentDeviceStatus = DeviceStatus.NoDevices;
                  }
               }
               else if (this.m_directoryStatus == DirectoryStatus.ActivateRequested)
               {
                  //
                  // See if a mobile device is active and some action is required
                  //
                  if (this.m_mobileDeviceStatus == MobileDeviceStatus.ActiveWithNewData)
                  {
                     //
                     // Ask what to do with the mobile device before switching
                     //
                     MobileDeviceOptionsForm frmOptions = new MobileDeviceOptionsForm();

                     // The form is modal on this thread, so the pass continues only after a choice
                     // is made.
                     frmOptions.ShowDialog();

                     // EjectMobileDevice only sets EjectRequested and leaves the directory request
                     // pending. After the eject, the Ejected branch requests directory activation
                     // again if the directory is available.
                     switch (frmOptions.SelectedOption)
                     {
                        case DeviceSwitchOption.EjectMobileDevice:
                        {
                           // just set the request and the next iteration will handle it.
                           this.m_mobileDeviceStatus = MobileDeviceStatus.EjectRequested;
                           break;
                        }
                        case DeviceSwitchOption.SwitchWithoutEject:
                        {
                           this.ActivateDirectory(directoryFilePath, this.m_config.FileSyncDatabaseFilename, this.m_config.FileSyncDetectRemovableMedia);
                           currentDeviceStatus = (m_config.FileSyncDetectRemovableMedia ? DeviceStatus.ThumbReady : DeviceStatus.DiskFileReady);
                           break;
                        }
                        case DeviceSwitchOption.DoNotSwitch:
                        {
                           // cancel the activation request
                           this.m_directoryStatus = DirectoryStatus.Inactive;
                           break;
                        }
                     } // switch option
                  } // mobile device data exists
                  else
                  {
                     // activate the directory and call it done.
                     this.ActivateDirectory(directoryFilePath, this.m_config.FileSyncDatabaseFilename, this.m_config.FileSyncDetectRemovableMedia);
                     currentDeviceStatus = (m_config.FileSyncDetectRemovableMedia ? DeviceStatus.ThumbReady : DeviceStatus.DiskFileReady);
                  }
               } // Active Directory Requested

               else if (this.m_mobileDeviceStatus == MobileDeviceStatus.ActivateRequested)
               {
                  // Same notice pattern as the eject: a stop notice held open while the database
                  // is copied from the device, then a three-second confirmation.
                  this.Invoke(new ShowMessageDelegate(this.ShowMessage), new Object[] {  
                     string.Format("Activating Mobile Device . . .{0}{0}Do NOT disconnect Mobile Device", Environment.NewLine),
                     MessageForm.MessageImage.IMAGE_STOP,
                     0 });
                  if (this.ActivateMobileDevice())
                  {
                     this.Invoke(new ShowMessageDelegate(this.ShowMessage), new Object[] {  
                        string.Format("Activation is complete.{0}{0}You may now download data.", Environment.NewLine),
                        MessageForm.MessageImage.IMAGE_GO, 
                        3 });
                     currentDeviceStatus = DeviceStatus.MobileReady;
                  }
                  else
                  {
                     currentDeviceStatus = DeviceStatus.MobileNotReady;
                  }
               }

               else if ((this.m_mobileDeviceStatus == MobileDeviceStatus.Active) || (this.m_mobileDeviceStatus == MobileDeviceStatus.ActiveWithNewData))
               {
                  // After a sync ends, the label moves from TransferInProgress back to
                  // MobileReady.
                  if (lastDeviceStatus == DeviceStatus.TransferInProgress)
                  {
                     currentDeviceStatus  = DeviceStatus.MobileReady;
                  }

                  if (this.m_config.SyncToMobileDevice)
                  {
                     // Mobile is active and the directory has just appeared, with the file target
                     // preferred (not SYNC_PRIMARY_MOBILE). SYNC_PRIMARY_SYNC_FILE switches at once
                     // unless the device holds unsaved changes, in which case the user is asked.
                     // directoryWasAvailable is updated so the switch or prompt happens once per
                     // appearance.
                     if (this.m_isMobileDeviceAvailable && (this.m_config.PrimarySyncOption != Configuration.SYNC_PRIMARY_MOBILE) && this.m_isDirectoryAvailable && !directoryWasAvailable)
                     {
                        if ((m_config.PrimarySyncOption == Configuration.SYNC_PRIMARY_SYNC_FILE) && (this.m_mobileDeviceStatus != MobileDeviceStatus.ActiveWithNewData))
                        {
                           this.ActivateDirectory(directoryFilePath, this.m_config.FileSyncDatabaseFilename, this.m_config.FileSyncDetectRemovableMedia);
                           currentDeviceStatus = (m_config.FileSyncDetectRemovableMedia ? DeviceStatus.ThumbReady : DeviceStatus.DiskFileReady);
                        }
                        else
                        {
                           this.PromptUserForSyncOption(directoryFilePath, this.m_config.FileSyncDatabaseFilename, this.m_config.FileSyncDetectRemovableMedia);
                        }

                        directoryWasAvailable = this.m_isDirectoryAvailable;

                        this.Invoke(new UpdateDeviceMenuDelegate(this.SetupDeviceMenu), null);
                     }
                  }
                  else
                  {
                     // Mobile sync was turned off while the device was active. Unsaved data is
                     // first written back with an eject, logging any error, and then all targets
                     // are cleared.
                     if (this.m_mobileDeviceStatus == MobileDeviceStatus.ActiveWithNewData)
                     {
                        string err  = "";

                        if (!this.EjectMobileDevice(ref err))
                        {
                           this.Invoke(new AddStatusTextDelegate(this.AddStatus), new object[] { "APP", err });
                        }
                     }
                     this.DeactivateAllDevices();
                     
                     currentDeviceStatus = DeviceStatus.NoDevices;
                  }
               }

               else if (this.m_directoryStatus == DirectoryStatus.Active)
               {
                  // After a sync ends, the label returns to the ready state that matches the
                  // removable or fixed mode.
                  if (lastDeviceStatus == DeviceStatus.TransferInProgress)
                  {
                     currentDeviceStatus  = (this.m_config.FileSyncDetectRemovableMedia ? DeviceStatus.ThumbReady : DeviceStatus.DiskFileReady);
                  }

                  if (this.m_config.SyncToFile)
                  {
                     if (this.m_isDirectoryAvailable)
                     {
                        // A mobile device has just appeared while a directory is active, and the
                        // directory is not forced as primary (SYNC_PRIMARY_SYNC_FILE).
                        // SYNC_PRIMARY_MOBILE switches to mobile, and any other value asks the user.
                        if ((this.m_config.PrimarySyncOption != Configuration.SYNC_PRIMARY_SYNC_FILE) && this.m_isMobileDeviceAvailable && !mobileWasAvailable)
                        {
                           if (this.m_config.PrimarySyncOption == Configuration.SYNC_PRIMARY_MOBILE)
                           {
                              this.m_mobileDeviceStatus  = MobileDeviceStatus.ActivateRequested;
                           }
                           else
                           {
                              this.PromptUserForSyncOption(directoryFilePath, this.m_config.FileSyncDatabaseFilename, this.m_config.FileSyncDetectRemovableMedia);
                           }

                           mobileWasAvailable = this.m_isMobileDeviceAvailable;

                           this.Invoke(new UpdateDeviceMenuDelegate(this.SetupDeviceMenu), null);
                        }

                        // After an options change with no mobile activity, the directory is
                        // activated again once, so the new path and flags reach the configuration.
                        if (this.m_mobileDeviceStatus == MobileDeviceStatus.Inactive && this.m_optionsHaveChanged == true)
                        {
                           this.ActivateDirectory(directoryFilePath, this.m_config.FileSyncDatabaseFilename, this.m_config.FileSyncDetectRemovableMedia);
                           currentDeviceStatus = (m_config.FileSyncDetectRemovableMedia ? DeviceStatus.ThumbReady : DeviceStatus.DiskFileReady);                        

                           this.m_optionsHaveChanged  = false;
                        }
                     }
                     else
                     {
                        // The directory disappeared while it was active, so the target is cleared.
                        this.DeactivateAllDevices();
                        currentDeviceStatus = DeviceStatus.NoDevices;
                     }
                  }
                  else
                  {
                     // File sync was disabled while the directory was active, so the target is
                     // cleared.
                     this.DeactivateAllDevices();
                     currentDeviceStatus = DeviceStatus.NoDevices;
                  }
               } // Directory is active

               else // nothing is active
               {
                  // Both targets are available. SYNC_PRIMARY_MOBILE prefers mobile,
                  // SYNC_PRIMARY_SYNC_FILE prefers the directory, and any other value asks the user.
                  if (this.m_isMobileDeviceAvailable && (this.m_mobileDeviceStatus != MobileDeviceStatus.Ejected) && this.m_isDirectoryAvailable)
                  {
                     switch (this.m_config.PrimarySyncOption)
                     {
                        case Configuration.SYNC_PRIMARY_MOBILE:
                        {
                           currentDeviceStatus  = DeviceStatus.MobileActivating;
                           this.m_mobileDeviceStatus = MobileDeviceStatus.ActivateRequested;
                           break;
                        }
                        case Configuration.SYNC_PRIMARY_SYNC_FILE:
                        {
                           this.ActivateDirectory(directoryFilePath, this.m_config.FileSyncDatabaseFilename, this.m_config.FileSyncDetectRemovableMedia);
                           currentDeviceStatus = (m_config.FileSyncDetectRemovableMedia ? DeviceStatus.ThumbReady : DeviceStatus.DiskFileReady);
                           break;
                        }
                        case Configuration.SYNC_PRIMARY_USER_CHOOSE:
                        default:
                        {
                           this.PromptUserForSyncOption(directoryFilePath, this.m_config.FileSyncDatabaseFilename, this.m_config.FileSyncDetectRemovableMedia);
                           break;
                        }
                     }

                     this.Invoke(new UpdateDeviceMenuDelegate(this.SetupDeviceMenu));
                  }
                  else if (this.m_isMobileDeviceAvailable && (this.m_mobileDeviceStatus != MobileDeviceStatus.Ejected))
                  {
                     // Only the mobile device is available, and it was not just ejected.
                     // Activation is requested, and the mobile-activation branch runs it on the
                     // next pass.
                     this.m_mobileDeviceStatus = MobileDeviceStatus.ActivateRequested;
                     currentDeviceStatus = DeviceStatus.MobileActivating;
                  }
                  else if (this.m_isDirectoryAvailable)
                  {
                     // Only the directory is available, so it is activated right away.
                     this.ActivateDirectory(directoryFilePath, this.m_config.FileSyncDatabaseFilename, this.m_config.FileSyncDetectRemovableMedia);
                     currentDeviceStatus = (m_config.FileSyncDetectRemovableMedia ? DeviceStatus.ThumbReady : DeviceStatus.DiskFileReady);
                  }
                  else
                  {
                     currentDeviceStatus = DeviceStatus.NoDevices;
                  }

                  // Seeds the edge flags, so the active branches react only to targets that appear
                  // after this point.
                  directoryWasAvailable = this.m_isDirectoryAvailable;
                  mobileWasAvailable    = this.m_isMobileDeviceAvailable;
               }
            } // sync not in progress

            // Skipped once cancellation is requested, which PrepareForShutdown does while the form
            // closes.
            if (!worker.CancellationPending)
            {
               // A configuration change forces an update even when the status is the same, so the
               // NoDevices text, which is built from the configuration, stays current.
               if ((currentDeviceStatus != lastDeviceStatus) || this.m_config.HasChanged)
               {
                  this.Invoke(new UpdateTransferStatusDelegate(this.UpdateTransferStatus), new object[] {currentDeviceStatus});
                  lastDeviceStatus = currentDeviceStatus;
               }
            }

            // Catches availability changes that the branches above did not already record.
            if ((directoryWasAvailable != this.m_isDirectoryAvailable) || (mobileWasAvailable != this.m_isMobileDeviceAvailable))
            {
               this.Invoke(new UpdateDeviceMenuDelegate(this.SetupDeviceMenu), null);

               directoryWasAvailable = this.m_isDirectoryAvailable;
               mobileWasAvailable    = this.m_isMobileDeviceAvailable;
            }

            // One pass per second. Cancellation is noticed about a second after CancelAsync, or
            // later if a dialog is open.
            Thread.Sleep(1000);
         }
         while (!worker.CancellationPending);
      }

      /// <summary>
      /// Asks the user which target to use. The answer becomes a request only if that target is
      /// idle; the drive loop carries the request out later.
      /// </summary>
      private void PromptUserForSyncOption(string directoryFilePath, string databaseFilename, bool autodetect)
      {
         SelectSourceForm frmSelect = new SelectSourceForm(m_config.FileSyncDetectRemovableMedia);

         frmSelect.ShowDialog();

         if (frmSelect.isMobileSelected)
         {
            if (this.m_mobileDeviceStatus == MobileDeviceStatus.Inactive)
            {
               this.m_mobileDeviceStatus  = MobileDeviceStatus.ActivateRequested;
            }
         }
         else
         {
            if (this.m_directoryStatus == DirectoryStatus.Inactive)
            {
               this.m_directoryStatus = DirectoryStatus.ActivateRequested;
            }
         }
      }

      /// <summary>
      /// Returns whether the file target can be used now, and false at once when file sync is off.
      /// With removable detection, the first ready removable drive whose root holds the configured
      /// tag file is chosen, and its root becomes the path. Otherwise the configured fixed folder
      /// must exist.
      /// </summary>
      private bool EvaluateDirectoryStatus(ref string directoryFilePath)
      {
         bool result          = false;
         bool autoDetect      = m_config.FileSyncDetectRemovableMedia;

         if (m_config.SyncToFile)
         {
            if (autoDetect)
            {
               string tagFilename     = m_config.SyncTagFilename;

               foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
               {
                  if (driveInfo.DriveType == DriveType.Removable && driveInfo.IsReady)
                  {
                     string tagFile    = Path.Combine(driveInfo.RootDirectory.ToString(), tagFilename);

                     if (File.Exists(tagFile))
                     {
                        result = true;
                        directoryFilePath = driveInfo.RootDirectory.ToString();
                        break;
                     }
                  }
               }
            }
            else
            {
               string fileSyncPath        = m_config.FileSyncPath;

               if (Directory.Exists(fileSyncPath))
               {
                  directoryFilePath    = fileSyncPath;
                  result               = true;
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Clears and saves the active target in the configuration and resets both state machines.
      /// Ejected is kept, so the drive loop's nothing-active branch does not reactivate a device
      /// that was just ejected but is still plugged in.
      /// </summary>
      private void DeactivateAllDevices()
      {
         this.m_config.SyncPath                 = "";
         this.m_config.SyncDatabaseFilename     = "";
         this.m_config.DetectRemovableMedia     = false;

         this.m_config.Save();

         if (this.m_mobileDeviceStatus != MobileDeviceStatus.Ejected)
         {
            this.m_mobileDeviceStatus              = MobileDeviceStatus.Inactive;
         }

         this.m_directoryStatus                 = DirectoryStatus.Inactive;
      }

      /// <summary>
      /// Makes the file target active. It writes the path, database name and removable flag to the
      /// configuration and saves it, then marks mobile Inactive, even from Ejected, and the
      /// directory Active.
      /// </summary>
      private void ActivateDirectory(string directoryFilePath, string databaseFilename, bool autodetect)
      {
         this.m_config.SyncPath              = directoryFilePath;
         this.m_config.SyncDatabaseFilename  = databaseFilename;
         this.m_config.DetectRemovableMedia  = autodetect;
         this.m_config.Save();

         this.m_mobileDeviceStatus  = MobileDeviceStatus.Inactive;
         this.m_directoryStatus     = DirectoryStatus.Active;
      }

      /// <summary>
      /// Runs on the drive-loop thread. It clears any current target, copies the database from the
      /// device into the host MobileSyncPath, then points the configuration at that host copy. It
      /// returns true only when all of that finished and no sync started meanwhile. Errors log a
      /// message and leave the device Inactive, and the finally block disconnects RAPI.
      /// </summary>
      private bool ActivateMobileDevice()
      {
         bool result       = false;
         string specialPath = "";

         try
         {
            if (this.m_commMobile.DevicePresent)
            {
               // The file target is cleared first, so a failure part-way leaves nothing active.
               this.DeactivateAllDevices();

               this.m_mobileDeviceStatus = MobileDeviceStatus.Activating;

               this.Invoke(new UpdateTransferStatusDelegate(this.UpdateTransferStatus), new object[] { DeviceStatus.MobileActivating });

               // The host folder for the local copy is created if missing, so the copy below has
               // somewhere to land.
               DirectoryInfo dirInfo   = new DirectoryInfo(this.m_config.MobileSyncPath); 
               
               if (!dirInfo.Exists)
               {
                  dirInfo.Create();
               }
               
               this.m_commMobile.Connect();

               specialPath    = this.m_commMobile.GetDeviceSystemFolderPath(SystemFolders.Personal);

               string deviceFolder = string.Format(MainForm.SDF_PATH_MOBILE, specialPath); 
               
               deviceFolder  = Path.Combine(deviceFolder, MainForm.SDF_FILE_MOBILE);

               // If the device has no database file, the copy is skipped, any earlier host copy
               // stays in place, and activation still proceeds.
               if (this.m_commMobile.DeviceFileExists(deviceFolder))
               {
                  this.m_commMobile.CopyFileFromDevice(Path.Combine(this.m_config.MobileSyncPath, this.m_config.MobileSyncDatabaseFilename), deviceFolder, true);
               }

               // If a sync began during the copy, the configuration stays cleared and the status
               // stays Activating, so the method returns false.
               if (!this.m_isSyncInProgress)
               {
                  this.m_config.SyncPath           = this.m_config.MobileSyncPath;
                  this.m_config.SyncDatabaseFilename = this.m_config.MobileSyncDatabaseFilename;
                  this.m_config.DetectRemovableMedia  = false;
                  this.m_config.Save();

                  this.m_mobileDeviceStatus = MobileDeviceStatus.Active;
                  this.m_directoryStatus  = DirectoryStatus.Inactive;
                  result = true;
               }
            }
         }
         catch (RAPIException rpex)
         {
            this.m_mobileDeviceStatus = MobileDeviceStatus.Inactive;
            this.Invoke(new UpdateTransferStatusDelegate(this.UpdateTransferStatus), new object[] { DeviceStatus.MobileNotReady });
            this.Invoke(new AddStatusTextDelegate(this.AddStatus), 
               new object[] { "APP", string.Format("An error occurred communicating with the Mobile Device.  Please ensure that the Mobile Device is connected to the local machine and try again.  ({0})", rpex.Message) });
         }
         catch (Exception ex)
         {
            this.m_mobileDeviceStatus = MobileDeviceStatus.Inactive;
            this.Invoke(new UpdateTransferStatusDelegate(this.UpdateTransferStatus),
               new object[] { DeviceStatus.MobileNotReady });
            this.Invoke(new AddStatusTextDelegate(this.AddStatus), 
               new object[] { "APP", string.Format("An error occurred Activating the Mobile Device.  Please ensure that the Mobile Device is connected to the local machine and try again.  ({0})", ex.Message) });
         }
         finally
         {
            this.m_commMobile.Disconnect();
         }

         return result;
      }

      /// <summary>
      /// Reverse of activation: writes the host copy of the database back to the device, creating
      /// the device folder if missing, and marks the device Ejected. A missing host file or an
      /// absent device throws into the handlers below. Those handlers set Inactive, report
      /// MobileNotReady and return the text through errMessage.
      /// </summary>
      private bool EjectMobileDevice(ref string errMessage)
      {
         bool result = false;
         errMessage  = "";

         try
         {
            if (this.m_commMobile.DevicePresent)
            {
               this.DeactivateAllDevices();

               this.m_mobileDeviceStatus = MobileDeviceStatus.Ejecting;
               this.Invoke(new UpdateTransferStatusDelegate(this.UpdateTransferStatus), new object[] { DeviceStatus.MobileEjecting });

               this.m_commMobile.Connect();

               string specialPath = this.m_commMobile.GetDeviceSystemFolderPath(SystemFolders.Personal);

               // Same device location as ActivateMobileDevice, built from SDF_PATH_MOBILE.
               string deviceFolder = string.Format(MainForm.SDF_PATH_MOBILE, specialPath); 

               if (!this.m_commMobile.DeviceFileExists(deviceFolder))
               {
                  this.m_commMobile.CreateDeviceDirectory(deviceFolder);
               }

               deviceFolder  = Path.Combine(deviceFolder, MainForm.SDF_FILE_MOBILE);

               string hostFile     = Path.Combine(this.m_config.MobileSyncPath, this.m_config.MobileSyncDatabaseFilename);

               FileInfo hostFileInfo = new FileInfo(hostFile);

               // Without a host copy, nothing is written to the device and the eject reports
               // failure.
               if (hostFileInfo.Exists)
               {
                  this.m_commMobile.CopyFileToDevice(hostFile, deviceFolder, true);
               }
               else
               {
                  throw new FileNotFoundException(string.Format("The local copy of the database was not found at {0}.", hostFile));
               }

               // Set here on success. The drive loop sets Ejected again afterwards, even when the
               // eject failed.
               this.m_mobileDeviceStatus = MobileDeviceStatus.Ejected;

               result = true;
            }
            else
            {
               throw new Exception("The mobile device is not present.");
            }

         }
         catch (RAPIException rpEx)
         {
            this.m_mobileDeviceStatus = MobileDeviceStatus.Inactive;
            this.Invoke(new UpdateTransferStatusDelegate(this.UpdateTransferStatus), new object[] { DeviceStatus.MobileNotReady });
            // Each message passes "\n" as {0} twice, which leaves a blank line before the
            // exception text.
            errMessage = string.Format("An error occurred communicating with the Mobile Device.  Please ensure that the Mobile Device is connected to the local machine and try again.{0}{0}{1}", 
               "\n", 
               rpEx.Message);
         }
         catch (FileNotFoundException fnfEx)
         {
            this.m_mobileDeviceStatus = MobileDeviceStatus.Inactive;
            this.Invoke(new UpdateTransferStatusDelegate(this.UpdateTransferStatus), new object[] {
                     DeviceStatus.MobileNotReady });
            errMessage = string.Format("An error occurred Ejecting the Mobile Device.{0}{0}{1}", "\n", fnfEx.Message);
         }
         catch (Exception ex)
         {
            this.m_mobileDeviceStatus = MobileDeviceStatus.Inactive;
            this.Invoke(new UpdateTransferStatusDelegate(this.UpdateTransferStatus), new object[] {
                     DeviceStatus.MobileNotReady });
            errMessage = string.Format("An error occurred Ejecting the Mobile Device.  Please ensure that the Mobile Device is connected to the local machine and try again.{0}{0}{1}", "\n", ex.Message);
         }

         // Reached after any of the handlers, since each one catches its exception.
         this.m_commMobile.Disconnect();

         return result;
      }

      /// <summary>
      /// Sets the named cancel event, which must already exist: OpenExisting throws if it does not.
      /// Opening needs only Modify rights to set it. Failures are logged, the handle is closed in
      /// finally, and the balloon is shown in either case.
      /// </summary>
      private void cancelSyncMenuItem_Click(object sender, EventArgs e)
      {
         EventWaitHandle cancelEvent   = null;

         try
         {
            cancelEvent = EventWaitHandle.OpenExisting(MainForm.EVENT_SYNC_CANCEL_NAME, System.Security.AccessControl.EventWaitHandleRights.Modify);

            cancelEvent.Set();
         }
         catch (Exception ex)
         {
            this.Invoke(new AddStatusTextDelegate(this.AddStatus), 
               new object[] { "MENU", string.Format("Unable to cancel the sync: {0}", ex.Message) });
         }
         finally
         {
            if (cancelEvent != null)
            {
               cancelEvent.Close();
               cancelEvent = null;
            }
         }

         trayIcon.ShowBalloonTip(10000, "BEST Transport", "Canceling sync ...", ToolTipIcon.None);
      }

      /// <summary>
      /// Same pattern for the upload-history event. On failure no handle was opened, and the error
      /// is logged.
      /// </summary>
      private void uploadHistoryMenuItem_Click(object sender, EventArgs e)
      {
         try
         {
            EventWaitHandle uploadEvent   = EventWaitHandle.OpenExisting(MainForm.EVENT_SYNC_UPLOAD_HISTORY_NAME, System.Security.AccessControl.EventWaitHandleRights.Modify);

            uploadEvent.Set();
            uploadEvent.Close();
         }
         catch (Exception ex)
         {
            this.Invoke(new AddStatusTextDelegate(this.AddStatus), 
               new object[] { "MENU", string.Format("Unable to upload history: {0}", ex.Message) });
         }
      }

      /// <summary>
      /// Follows the named in-progress event. The constructor opens the event if it exists or
      /// creates it unsignalled, so the monitor can attach whether or not the event was made first.
      /// Each pass waits up to a second, and only a change from the previous pass starts or stops
      /// the animation.
      /// </summary>
      private void bgwSyncMonitor_DoWork(object sender, DoWorkEventArgs e)
      {
         BackgroundWorker worker    = (BackgroundWorker)sender;

         EventWaitHandle inProgress   = null;

         try
         {
            inProgress  = new EventWaitHandle(false, EventResetMode.ManualReset, MainForm.EVENT_SYNC_IN_PROGRESS_NAME);
         }
         catch (UnauthorizedAccessException)
         {
            this.Invoke(new AddStatusTextDelegate(this.AddStatus), new object[] { "SYMO", "Unable to attach to the IN PROGRESS event: access denied" });
            return;
         }
         catch (WaitHandleCannotBeOpenedException)
         {
            this.Invoke(new AddStatusTextDelegate(this.AddStatus), new object[] { "SYMO", "Unable to attach to the IN PROGRESS event: cannot be opened" });
            return;
         }

         bool activeForLastCheck = false;
         int waitMillis          = 1000;

         do
         {
            bool signalled = inProgress.WaitOne(waitMillis);

            // Decision table: the same state as the last pass does nothing, except that a
            // still-signalled event adds a one-second sleep, since WaitOne returns at once on a
            // set manual-reset event. Unsignalled after signalled stops the animation, and
            // signalled after unsignalled starts it.
            if ((signalled && activeForLastCheck) || (!signalled && !activeForLastCheck))
            {
               //
               // Nothing has changed.  While a sync is in progress, wait a little longer
               // to give the animation time to show.
               //
               if (signalled)
               {
                  Thread.Sleep(waitMillis);
               }
            }
            else if (!signalled)
            {
               //
               // The sync has stopped, stop the animation.
               //
               this.Invoke(new MethodInvoker(this.TrayIconAnimationStop));
            }
            else
            {
               //
               // A sync has started, start the animation.
               //
               this.Invoke(new MethodInvoker(this.TrayIconAnimationStart));
            }

            activeForLastCheck = signalled;
         }
         while (!worker.CancellationPending);
      }

      /// <summary>
      /// Writes the whole log plus one trailing newline from WriteLine, overwriting the file.
      /// Without a chosen file name it does nothing, and failures are shown in a message box.
      /// </summary>
      private void Save()
      {
         if (this.m_saveFilename == null)
         {
            return;
         }

         string historyText = statusTextBox.Text;

         try
         {
            using (StreamWriter sw = new StreamWriter(m_saveFilename))
            {
               sw.WriteLine(historyText);
               sw.Close();
            }
         }
         catch (System.Exception ex)
         {
            MessageBox.Show(string.Format("Unable to save to file \"{0}\".\r\n{1}", m_saveFilename, ex.Message), "Error Saving File", MessageBoxButtons.OK, MessageBoxIcon.Error);
         }
      }

      /// <summary>
      /// With no file name yet, Save As asks for one and saves if one is given. The Save call after
      /// it returns at once if the dialog was cancelled.
      /// </summary>
      private void saveToolStripMenuItem_Click(object sender, EventArgs e)
      {
         if (this.m_saveFilename == null)
         {
            saveAsToolStripMenuItem_Click(sender, e);
         }

         this.Save();
      }

      /// <summary>
      /// The dialog asks before creating a new file and adds the extension. The chosen name is kept
      /// for later plain Save calls.
      /// </summary>
      private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
      {
         SaveFileDialog fileDialog = new SaveFileDialog();
         fileDialog.CheckPathExists       = true;
         fileDialog.CreatePrompt          = true;
         fileDialog.Filter                = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
         fileDialog.AddExtension          = true;

         if (fileDialog.ShowDialog(this) == DialogResult.OK)
         {
            this.m_saveFilename = fileDialog.FileName;

            this.Save();
         }
      }

      private void statusBarItemDevices_Click(object sender, EventArgs e)
      {

      }

      /// <summary>
      /// Ticks every 500 ms. The eject button is shown only while the device holds new data, and
      /// outside a sync it alternates between the plain and glowing images on each tick, one second
      /// per full blink.
      /// </summary>
      private void timer_AnimateEject(object sender, EventArgs e)
      {
         if (this.m_mobileDeviceStatus == MobileDeviceStatus.ActiveWithNewData)
         {
            statusBarItemEject.Visible = true;

            // During a sync, both eject controls are disabled and the button shows the plain
            // image.
            if (this.m_isSyncInProgress)
            {
               statusBarItemEject.Image   = this.iconImageList.Images[IMAGE_EJECT];
               statusBarItemEject.Enabled = false;
               ejectToolStripMenuItem.Enabled = false;
            }
            else
            {
               ejectToolStripMenuItem.Enabled = true;
               statusBarItemEject.Enabled = true;

               if (this.m_ejectIsGlowing)
               {
                  statusBarItemEject.Image  = this.iconImageList.Images[IMAGE_EJECT];
               }
               else
               {
                  statusBarItemEject.Image  = this.iconImageList.Images[IMAGE_EJECTGLOW];
               }
            }

            // The toggle runs on every tick, so the blink phase keeps advancing through a sync.
            this.m_ejectIsGlowing   = !this.m_ejectIsGlowing;
         }
         else
         {
            statusBarItemEject.Visible = false;
            ejectToolStripMenuItem.Enabled = false;
         }
      }

      /// <summary>
      /// The button shows the active target: mobile for any state other than Inactive or Ejected,
      /// otherwise the directory when it is active, otherwise no devices. Mobile transitional
      /// states disable the button and the main menu. The drop-down then lists only targets that
      /// are available but idle, and clicking one queues its activation.
      /// </summary>
      private void SetupDeviceMenu()
      {
         if (this.m_mobileDeviceStatus != MobileDeviceStatus.Inactive && this.m_mobileDeviceStatus != MobileDeviceStatus.Ejected)
         {
            this.statusBarItemDevices.Image = this.iconImageList.Images[Devices[(int)DeviceTypes.MobileDevice].imageListKey];
            this.statusBarItemDevices.Text  = Devices[(int)DeviceTypes.MobileDevice].text;

            if ((this.m_mobileDeviceStatus == MobileDeviceStatus.Activating) || (this.m_mobileDeviceStatus == MobileDeviceStatus.Ejecting) || (this.m_mobileDeviceStatus == MobileDeviceStatus.DisconnectWithoutEject))
            {
               statusBarItemDevices.Enabled  = false;
               mainMenu.Enabled              = false;
            }
            else
            {
               statusBarItemDevices.Enabled  = true;
               mainMenu.Enabled              = true;
            }
         }
         else if (this.m_directoryStatus == DirectoryStatus.Active)
         {
            if (m_config.DetectRemovableMedia)
            {
               this.statusBarItemDevices.Image   = this.iconImageList.Images[Devices[(int)DeviceTypes.ThumbDrive].imageListKey];
               this.statusBarItemDevices.Text   = Devices[(int)DeviceTypes.ThumbDrive].text;
            }
            else
            {
               this.statusBarItemDevices.Image  = this.iconImageList.Images[Devices[(int)DeviceTypes.FixedPath].imageListKey];
               this.statusBarItemDevices.Text   = Devices[(int)DeviceTypes.FixedPath].text;
            }

            statusBarItemDevices.Enabled  = true;
            mainMenu.Enabled              = true;
         }
         else
         {
            this.statusBarItemDevices.Image  = this.iconImageList.Images[Devices[(int)DeviceTypes.NoDevice].imageListKey];
            this.statusBarItemDevices.Text   = Devices[(int)DeviceTypes.NoDevice].text;

            statusBarItemDevices.Enabled  = true;
            mainMenu.Enabled              = true;
         }

         // The drop-down is rebuilt from scratch on each call using the three items made in
         // MainForm_Load.
         this.statusBarItemDevices.DropDownItems.Clear();
         
         // Mobile is offered only when mobile sync is on, the device is connected and it is
         // Inactive, so an Ejected device is not offered.
         if (this.m_config.SyncToMobileDevice && this.m_isMobileDeviceAvailable && (this.m_mobileDeviceStatus == MobileDeviceStatus.Inactive))
         {
            this.statusBarItemDevices.DropDownItems.Add(m_menuItemMobile);
         }
         
         
         if (this.m_isDirectoryAvailable && (this.m_directoryStatus == DirectoryStatus.Inactive))
         {
            if (this.m_config.FileSyncDetectRemovableMedia)
            {
               this.statusBarItemDevices.DropDownItems.Add(m_menuItemThumbDrive);
            }
            else
            {
               this.statusBarItemDevices.DropDownItems.Add(m_menuItemFixedPath);
            }
         }
      }

      /// <summary>
      /// Only requests the eject, and only for an active device; clicks in other states do nothing.
      /// The drive loop performs the eject within about a second.
      /// </summary>
      private void Eject_Click(object sender, EventArgs e)
      {
         if ((this.m_mobileDeviceStatus == MobileDeviceStatus.Active) || (this.m_mobileDeviceStatus == MobileDeviceStatus.ActiveWithNewData))
         {
            this.m_mobileDeviceStatus = MobileDeviceStatus.EjectRequested;
         }
      }
   }
}
