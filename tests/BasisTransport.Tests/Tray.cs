using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Pelratec.BasisTransport;
using Xunit;

// The tray's tests share the configuration file, the pipe and the named events: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BasisTransport.Tests
{
    /// <summary>
    /// Runs one MainForm on its own UI thread as Program.Main does, and ends it as the process would.
    /// </summary>
    public sealed class Tray : IDisposable
    {
        private const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        private Thread m_ui;

        public MainForm Form { get; private set; }

        public static Configuration Config
        {
            get { return Configuration.GetInstance(); }
        }

        /// <summary>
        /// Removes the configuration file and the loaded settings, as on a machine where the tray
        /// has never run, and returns the defaults that the first load writes.
        /// </summary>
        public static Configuration FreshConfig()
        {
            File.Delete(Configuration.ConfigPathAndFile);
            typeof(Configuration).GetField("m_config", Members).SetValue(null, null);
            return Config;
        }

        public static string ConfigFileText
        {
            get { return File.ReadAllText(Configuration.ConfigPathAndFile); }
        }

        public Tray()
        {
            // The installer's SETACCESS step makes this folder on Windows.
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Contoso Security", "Contoso Transport"));
            // Mono can leave an earlier Application.Exit's quit for the next message loop, which
            // then closes the new window at once: start it again when that happens.
            for (int attempt = 0; ; attempt++)
            {
                ManualResetEvent created = new ManualResetEvent(false);
                m_ui = new Thread(() => { Form = new MainForm(); created.Set(); Application.Run(Form); });
                m_ui.SetApartmentState(ApartmentState.STA);
                m_ui.Start();
                created.WaitOne();
                WaitFor(() => Form.IsDisposed || (Form.IsHandleCreated && Field(Form, "m_comm") != null));
                Thread.Sleep(500);
                if (Form.IsHandleCreated || attempt == 2)
                {
                    break;
                }
                m_ui.Join(10000);
                if (Field(Form, "m_comm") != null)
                {
                    ReleasePipe(Comm);
                }
            }
        }

        public Comm Comm
        {
            get { return (Comm)Field(Form, "m_comm"); }
        }

        public string Log
        {
            get { return OnUi(() => ((TextBox)Field(Form, "statusTextBox")).Text); }
        }

        public void OnUi(Action action)
        {
            Form.Invoke(action);
        }

        public T OnUi<T>(Func<T> func)
        {
            return (T)Form.Invoke(func);
        }

        public T Control<T>(string name)
        {
            return Field<T>(Form, name);
        }

        public void Click(string item)
        {
            OnUi(() => Control<ToolStripItem>(item).PerformClick());
        }

        /// <summary>
        /// Clicks without waiting, for an item that opens a modal dialog.
        /// </summary>
        public void ClickLater(string item)
        {
            Form.BeginInvoke(new Action(() => Control<ToolStripItem>(item).PerformClick()));
        }

        public void Dispose()
        {
            Comm comm = Comm;
            if (!Form.IsDisposed)
            {
                OnUi(() => Form.Close());
            }
            else
            {
                // Exit closed it. Mono leaves Application.Exit's quit for the next message loop:
                // let a throwaway loop take it.
                Thread drain = new Thread(() =>
                {
                    Form blank = new Form();
                    blank.Shown += (s, e) => blank.BeginInvoke(new Action(blank.Close));
                    Application.Run(blank);
                });
                drain.Start();
                drain.Join(10000);
            }
            m_ui.Join(10000);
            ReleasePipe(comm);
        }

        private static void ReleasePipe(Comm comm)
        {
            // Comm.Cancel cannot wake a listener that waits for a client, and the process would end
            // here. Detach the closed form and connect once so the listener lets the pipe go.
            foreach (FieldInfo f in typeof(Comm).GetFields(Members).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
            {
                f.SetValue(comm, null);
            }
            try
            {
                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", "BATRANSPIPE"))
                {
                    pipe.Connect(2000);
                }
            }
            catch (TimeoutException)
            {
            }
            WaitFor(PipeIsFree);
        }

        private static bool PipeIsFree()
        {
            try
            {
                new NamedPipeServerStream("BATRANSPIPE").Dispose();
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Plays the sync service: one write a message, with a pause so each is read on its own.
        /// </summary>
        public static void Send(params string[] messages)
        {
            using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", "BATRANSPIPE", PipeDirection.Out))
            {
                pipe.Connect(10000);
                foreach (string message in messages)
                {
                    byte[] bytes = Encoding.Unicode.GetBytes(message);
                    pipe.Write(bytes, 0, bytes.Length);
                    pipe.Flush();
                    Thread.Sleep(300);
                }
            }
        }

        public static object Field(object target, string name)
        {
            return target.GetType().GetField(name, Members).GetValue(target);
        }

        public static T Field<T>(object target, string name)
        {
            return (T)Field(target, name);
        }

        /// <summary>
        /// The text of Mono's MessageBoxForm, which it keeps in a field of its own.
        /// </summary>
        public static string MessageText(Form messageBox)
        {
            return (string)Field(messageBox, "msgbox_text");
        }

        public static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, Members).SetValue(target, value);
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, Members).Invoke(target, args);
        }

        public static void WaitFor(Func<bool> condition, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException("condition not met");
                }
                Thread.Sleep(100);
            }
        }

        public static T WaitForForm<T>(Func<T, bool> condition = null) where T : Form
        {
            T found = null;
            WaitFor(() => (found = Application.OpenForms.OfType<T>().FirstOrDefault(f => condition == null || condition(f))) != null);
            return found;
        }

        /// <summary>
        /// Shows a dialog modally on a UI thread of its own, without a MainForm, and returns it once
        /// it is up.
        /// </summary>
        public static T Modal<T>(Func<T> create) where T : Form
        {
            T dialog = null;
            ManualResetEvent shown = new ManualResetEvent(false);
            Thread ui = new Thread(() => { dialog = create(); dialog.Shown += (s, e) => shown.Set(); dialog.ShowDialog(); });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            shown.WaitOne(20000);
            return dialog;
        }

        /// <summary>
        /// Waits for a message box (Mono's MessageBoxForm) and returns its text.
        /// </summary>
        public static Form WaitForMessageBox()
        {
            return WaitForForm<Form>(f => f.GetType().Name == "MessageBoxForm");
        }

        /// <summary>
        /// Cancels a dialog that a failed test left open.
        /// </summary>
        public static void CloseIfOpen(Form dialog)
        {
            if (dialog != null && dialog.IsHandleCreated && dialog.Visible)
            {
                Answer(dialog, DialogResult.Cancel);
                WaitFor(() => !dialog.Visible);
            }
        }

        /// <summary>
        /// Answers a modal dialog or message box as the user would.
        /// </summary>
        public static void Answer(Form dialog, DialogResult result)
        {
            dialog.Invoke(new Action(() => dialog.DialogResult = result));
        }
    }
}
