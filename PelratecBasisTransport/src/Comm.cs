using System;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Pipes;
using System.Security.Principal;
using System.Security.AccessControl;

namespace Pelratec.BasisTransport
{
    /// <summary>
    /// Provides Communication between TransportTray and TransportAdmin
    /// </summary>
    public class Comm
    {
        #region Events
        /// <summary>
        /// Every event below is raised on the BackgroundWorker thread, not the UI thread. Handlers
        /// that touch controls must marshal with Invoke.
        /// </summary>
        public delegate void StatusChangedHandler(ConnectionStatus newStatus);
        public event StatusChangedHandler StatusChanged;

        public delegate void StatusMessageHandler(string message);
        public event StatusMessageHandler StatusMessageAdded;

        public delegate void SyncBeginHandler(int numSteps, string title);
        public event SyncBeginHandler SyncBegin;

        public delegate void SyncStepHandler(int stepID, string stepName);
        public event SyncStepHandler SyncStep;

        public delegate void SyncEndHandler(string title);
        public event SyncEndHandler SyncEnd;

        public delegate void DeviceStatusHandler(bool ready, bool autodetect, string path);
        public event DeviceStatusHandler DeviceStatus;
        #endregion

        #region Member Variables

        /// <summary>
        /// A message has the form CATEGORY|arg|arg; for example SYNC|STEP|2|Copying; and the
        /// category is matched case-insensitively.
        /// </summary>
        public static readonly char COMMAND_DELIMITER = '|';
        public static readonly string COMMAND_TERMINATOR = ";";

        //  Background Worker instance
        private BackgroundWorker m_bgWorker;

        // Current Status, default is Unknown
        private ConnectionStatus m_status = ConnectionStatus.Disconnected;

        #endregion

        public enum ConnectionStatus
        {
            Unknown,
            Disconnected, // Default
            Connected,
            Error
        }

        public Comm()
        {
            m_bgWorker = new BackgroundWorker();
            m_bgWorker.WorkerSupportsCancellation = true;
            m_bgWorker.DoWork += new DoWorkEventHandler(this.DoWork);
            // This sets the field directly, so no StatusChanged fires. Status stays Unknown until
            // DoWork switches it to Disconnected.
            this.m_status = ConnectionStatus.Unknown;
        }

        public void Cancel()
        {
            m_bgWorker.CancelAsync();
        }

        /// <summary>
        /// Provides Background Processing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void DoWork(object sender, DoWorkEventArgs e)
        {
            // Cleared only by an exception. After a normal disconnect the loop opens a new pipe
            // and waits for the next client.
            bool continueRunning = true;

            this.Status = ConnectionStatus.Disconnected;

            do
            {
                NamedPipeServerStream pipeServer = null;
                try
                {
                    pipeServer = new NamedPipeServerStream("BATRANSPIPE");

                    this.PostStatus("Waiting for connection ...");

                    // Blocks the worker until the admin program connects. CancellationPending is
                    // not checked while waiting or during a blocking Read.
                    pipeServer.WaitForConnection();

                    this.PostStatus("Client connection established.");
                    this.Status = ConnectionStatus.Connected;

                    // Prepare Receive Buffers
                    int bufSize = 1024;
                    byte[] readBuffer = new byte[bufSize];
                    StringBuilder commandBuffer = new StringBuilder();

                    // Initiate the receive loop
                    do
                    {
                        // Read in data
                        int readLen = pipeServer.Read(readBuffer, 0, bufSize);
                        // UTF8Encoding.Unicode is the inherited Encoding.Unicode, so bytes are
                        // decoded as UTF-16LE and the client must send that encoding. Trim applies
                        // to each chunk, so whitespace at chunk edges is lost.
                        if (readLen > 0)
                        {
                            // Retrieve the data from the buffer, trimming away any whitespace or unused buffer area
                            string currentBuffer = UTF8Encoding.Unicode.GetString(readBuffer, 0, readLen).Trim();
                            // Was there anything substantial added to the buffer?
                            if (currentBuffer.Length == 0)
                            {
                                this.PostStatus("EMPTY CMD received: Ignoring ...");
                            }
                            else
                            {
                                // Add to the overall built command buffer
                                commandBuffer.Append(currentBuffer);

                                string commandBufferStr = commandBuffer.ToString();
                                // Check to see if there is a COMMAND_TERMINATOR in the command buffer string
                                int termIdx = commandBufferStr.IndexOf(COMMAND_TERMINATOR);
                                // Without a terminator the text stays buffered and joins the next
                                // read. Remove drops the command and the ';', so the buffer
                                // SYNC|END|Done;DEV leaves DEV. Each terminated command in the
                                // buffer is processed in turn.
                                while (termIdx != -1)
                                {
                                    // Move a termated version of the command off to another variable
                                    string terminatedStr = commandBufferStr.Substring(0, termIdx);
                                    // Move any unterminated in the current buffer elsewhere
                                    commandBuffer.Remove(0, termIdx + 1);

                                    // Break down the command into usable components
                                    string[] rawBreakdown = terminatedStr.Split(new char[] { COMMAND_DELIMITER }, StringSplitOptions.RemoveEmptyEntries);

                                    // The split drops empty fields, so later arguments shift left.
                                    // SYNC|START||Msg parses Msg as the step count, which gives -1
                                    // and the default title. A message of only delimiters is
                                    // ignored.
                                    if (rawBreakdown.Length > 0)
                                    {
                                        // And process the command
                                        string category = rawBreakdown[0];
                                        List<string> commandArgList = new List<string>();
                                        for (int i = 1; i < rawBreakdown.Length; i++)
                                        {
                                            commandArgList.Add(rawBreakdown[i]);
                                        }

                                        this.ProcessCommand(category, commandArgList);
                                    }

                                    commandBufferStr = commandBuffer.ToString();
                                    termIdx = commandBufferStr.IndexOf(COMMAND_TERMINATOR);
                                }
                            }
                        }
                        else
                        {
                            // Read returns 0 once the client has disconnected. Mono leaves
                            // IsConnected true then, so the loop ends here.
                            break;
                        }
                    } while (pipeServer.IsConnected && !m_bgWorker.CancellationPending);

                    // Reached when the client disconnects.
                    this.PostStatus("Client connection closed.");
                    pipeServer.Close();
                    pipeServer = null;
                    this.Status = ConnectionStatus.Disconnected;
                }
                catch (Exception ex)
                {
                    // Any exception ends the worker for good with status Error. This includes one
                    // thrown by an event handler, because handlers run inline here. The pipe is
                    // released first.
                    if (pipeServer != null)
                    {
                        pipeServer.Close();
                    }
                    this.PostStatus(String.Format("Error receiving data: {0}", ex.Message));
                    continueRunning = false;
                    this.Status = ConnectionStatus.Error;
                }

            } while (continueRunning && !m_bgWorker.CancellationPending);
        }

        private void ProcessCommand(string category, List<string> commandArgList)
        {
            // HEARTBEAT and unknown categories are ignored.
            switch (category.ToUpper())
            {
                case "HEARTBEAT":
                    break;
                case "SYNC":
                    {
                        this.ProcessSyncCommand(commandArgList);
                        break;
                    }
                case "DEVICE":
                    {
                        this.ProcessDeviceCommand(commandArgList);
                        break;
                    }
            }
        }

        /// <summary>
        /// Fields are read in the order ready, autodetect, path, and missing ones default to false,
        /// false and empty. Only exactly 1 counts as true. DEVICE|STATUS|1|0|e:\ gives true, false,
        /// E:\.
        /// </summary>
        private void ProcessDeviceCommand(List<string> commandArgList)
        {
            if (commandArgList.Count == 0)
            {
                return;
            }

            string subcommand = commandArgList[0].Trim().ToUpper();
            commandArgList.RemoveAt(0);

            if (subcommand.Equals("STATUS"))
            {
                //_DEVICE|STATUS|1|1|DIR

                bool bReady = false;
                bool bAutoDetect = false;
                string sPath = "";
                if (commandArgList.Count > 0)
                {
                    bReady = commandArgList[0].Trim().Equals("1");
                    commandArgList.RemoveAt(0);
                }

                if (commandArgList.Count > 0)
                {
                    bAutoDetect = commandArgList[0].Trim().Equals("1");
                    commandArgList.RemoveAt(0);
                }

                if (commandArgList.Count > 0)
                {
                    sPath = commandArgList[0].Trim().ToUpper();
                    commandArgList.RemoveAt(0);
                }

                if (this.DeviceStatus != null)
                {
                    this.DeviceStatus(bReady, bAutoDetect, sPath);
                }
            }
        }

        /// <summary>
        /// The forms are START|steps|title, STEP|id|name and END|title. A missing or non-numeric
        /// count or id becomes -1, including one too big for Int32. Unknown subcommands are
        /// ignored.
        /// </summary>
        private void ProcessSyncCommand(List<string> commandArgList)
        {
            if (commandArgList.Count == 0)
            {
                return;
            }

            string subcommand = commandArgList[0].Trim().ToUpper();
            commandArgList.RemoveAt(0);

            if (subcommand.Equals("START"))
            {
                // Start a Syncing Operation
                int numSteps = -1;
                string message = "Download started ...";

                if (commandArgList.Count > 0)
                {
                    try
                    {
                        numSteps = Int32.Parse(commandArgList[0]);
                    }
                    catch (Exception)
                    {
                        numSteps = -1;
                    }
                }

                if (commandArgList.Count > 1)
                {
                    message = commandArgList[1];
                }

                if (this.SyncBegin != null)
                {
                    this.SyncBegin(numSteps, message);
                }
            }
            else if (subcommand.Equals("STEP"))
            {
                // Next step in current syncing operation
                int stepID = -1;
                string stepMsg = "";

                if (commandArgList.Count > 0)
                {
                    try
                    {
                        stepID = Int32.Parse(commandArgList[0]);
                    }
                    catch (Exception)
                    {
                        stepID = -1;
                    }
                }

                if (commandArgList.Count > 1)
                {
                    stepMsg = commandArgList[1];
                }

                if (this.SyncStep != null)
                {
                    SyncStep(stepID, stepMsg);
                }
            }
            else if (subcommand.Equals("END"))
            {
                // End currently syncing operation
                string message = "";

                if (commandArgList.Count > 0)
                {
                    message = commandArgList[0];
                }

                if (this.SyncEnd != null)
                {
                    this.SyncEnd(message);
                }
            }
        }

        /// <summary>
        /// Returns True when the class is connected to the control agent
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (m_status != ConnectionStatus.Connected)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public bool IsRunning
        {
            get
            {
                // IsBusy stays true until DoWork returns, which happens only after an error or a
                // cancellation.
                if (!m_bgWorker.IsBusy)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Adds a message to the status message conveyor.
        /// </summary>
        /// <param name="message"></param>
        public void PostStatus(string message)
        {
            if (this.StatusMessageAdded != null)
            {
                this.StatusMessageAdded(message);
            }
        }

        /// <summary>
        /// Starts asynchronous operations for communication with control agent.
        /// </summary>
        public void Start()
        {
            // RunWorkerAsync throws InvalidOperationException if the worker is already busy, so
            // check IsRunning first.
            m_bgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Gets and Sets the current status.
        /// This Assignment comes with an asynchronous event.
        /// </summary>
        public ConnectionStatus Status
        {
            get
            {
                return m_status;
            }
            set
            {
                // StatusChanged is raised synchronously on the caller's thread before m_status is
                // updated. Handlers reading Status or IsConnected therefore still see the old
                // value. Nothing fires when the value is unchanged.
                if (value != m_status)
                {
                    if (this.StatusChanged != null)
                    {
                        this.StatusChanged(value);
                    }
                }

                m_status = value;
            }
        }

    }
}
