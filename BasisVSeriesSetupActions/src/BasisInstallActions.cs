/*
 * Runs custom installer steps chosen by a METHOD parameter that the setup passes to the Install,
 * Commit and Uninstall overrides. The steps start or stop a Windows service, register or
 * unregister COM libraries with regsvr32, wait for a named process to exit, and create a shared
 * data folder that ordinary users can write to. Before registering, each library file is replaced
 * by a build embedded in this assembly. That build is picked by matching the installed product's
 * registry values against an embedded XML table. Failures surface as an InstallException, and a
 * missing required parameter makes the step return without doing anything.
 */
using System;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.ServiceProcess;
using System.ComponentModel;
using System.Collections;
using System.Xml.Linq;
using System.Threading;
using Microsoft.Win32;
using BasisVSeriesSetupActions.Properties;

namespace BasisVSeriesSetupActions
{
    /// <summary>
    /// RunInstaller(true) lets installer tools find and instantiate this class and call its
    /// overrides.
    /// </summary>
    [RunInstaller(true)]
    public class BasisInstallActions : Installer
    {
        #region constant definitions

        /// <summary>
        /// The action values below are compared after the input is trimmed and upper-cased, so
        /// "stop " or "Stop" also match.
        /// </summary>
        public const string SERVICE_ACTION_STOP = "STOP";

        public const string SERVICE_ACTION_START = "START";

        public const string VERIFY_ACTION_STOPPED = "STOPPED";

        /// <summary>
        /// Seconds slept between process checks when no DELAY parameter is given.
        /// </summary>
        public const int VERIFY_PROCESS_DEFAULT_DELAY = 15;

        /// <summary>
        /// Number of process checks when no RETRIES parameter is given; with the default delay this
        /// waits up to 12 × 15 = 180 seconds.
        /// </summary>
        public const int VERIFY_PROCESS_DEFAULT_RETRIES = 12;

        public const string REGISTER_ACTION_REGISTER = "REGISTER";

        public const string REGISTER_ACTION_UNREGISTER = "UNREGISTER";

        public const string BASIS_VERSION_INFO_XML = "BasisVersions.xml";

        /// <summary>
        /// Attribute names read from each element of the embedded version table; FILE_NAME holds
        /// the resource file to extract.
        /// </summary>
        public const string PRODUCT_CODE = "productCode";

        public const string FILE_NAME = "name";

        public const string PRODUCT_VERSION = "version";

        public const string BRANCH_COMPATIBILITY = "branchCompatibility";

        /// <summary>
        /// Looked up under HKEY_LOCAL_MACHINE only when REGKEY_BASIS_PRODUCT_CODE is absent.
        /// </summary>
        public const string REGKEY_BASIS_PRODUCT_CODE_WOW = @"Software\Wow6432Node\Lenel\OnGuard";

        public const string REGKEY_BASIS_PRODUCT_CODE = @"Software\Lenel\OnGuard";

        public const string REGVALUE_BASIS_PRODUCT_CODE = @"ProductCode";

        public const string REGVALUE_BASIS_PRODUCT_VERSION = @"ProductVersion";

        public const string REGVALUE_BASIS_BRANCH_COMPATIBILITY = @"BranchCompatibility";

        /// <summary>
        /// Prefix of the manifest resource names for the embedded library builds; the table's file
        /// name is appended after a dot.
        /// </summary>
        public const string RESOURCE_NAMESPACE = "BasisVSeriesSetupActions.Resources";

        #endregion constant definitions

        /// <summary>
        /// Component container created in InitializeComponent and released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public BasisInstallActions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registers or unregisters each comma-separated path in target. Anything other than
        /// REGISTER or UNREGISTER returns without doing anything. For UNREGISTER with target
        /// C:\a.dll the command is regsvr32 /s /u "C:\a.dll", where /s keeps regsvr32 from showing
        /// dialog boxes.
        /// </summary>
        public void RegisterDLL(string action, string target)
        {
            target = target.Trim();
            action = action.Trim().ToUpper();

            string arguments = "/s ";
            if (action.Equals(REGISTER_ACTION_REGISTER))
            {
                // Registering first replaces each library file with the build that matches the
                // installed product, then falls through to run regsvr32. Unregistering skips this
                // step and leaves the files in place.
                foreach (string t in target.Split(','))
                {
                    InstallDLL(t);
                }
            }
            else if (action.Equals(REGISTER_ACTION_UNREGISTER))
            {
                // add the unregister switch
                arguments += "/u ";
            }
            else
            {
                return;
            }

            // TARGET may list several comma-separated paths, and each is passed to regsvr32
            // separately.
            string[] targets = target.Split(',');
            // Paths are processed one at a time in list order, and the first failure throws,
            // leaving later paths untouched.
            foreach (string t in targets)
            {
                ProcessStartInfo si = new ProcessStartInfo();
                si.FileName = "regsvr32.exe";
                si.Arguments = arguments + "\"" + t + "\"";

                try
                {
                    Process regsvr32 = Process.Start(si);

                    // let it register
                    regsvr32.WaitForExit();
                    // Gives registration a short settle time after regsvr32 exits. A non-zero exit
                    // code fails the step.
                    System.Threading.Thread.Sleep(500);

                    // Read before Dispose releases the process handle that ExitCode depends on.
                    int exitCode = regsvr32.ExitCode;
                    regsvr32.Dispose();
                    if (exitCode != 0)
                    {
                        throw new InstallException(string.Format("regsvr32 {0}\"{1}\" failed with exit code {2}.", arguments, t, exitCode));
                    }
                }
                catch (Exception ex)
                {
                    // Also catches the non-zero exit InstallException above and any failure to
                    // start regsvr32, rethrowing only the message as a new InstallException.
                    throw new InstallException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Replaces the file at target with the embedded build that matches the installed product.
        /// The product is identified from registry values, tried in order. First ProductCode is
        /// compared against productCode, then the first four characters of ProductVersion against
        /// version, then BranchCompatibility against branchCompatibility. The first matching
        /// element in table order wins, and InstallException is thrown when no key, value or
        /// element matches.
        /// </summary>
        public void InstallDLL(string target)
        {
            RegistryKey bundleKey = null;
            try
            {
                target = target.Trim();
                string targetName = Path.GetFileName(target);
                string dllPath = Path.GetDirectoryName(target);
                string tempFolder = Path.Combine(dllPath, "Temp");

                // The native key is tried first; only a missing key, not a missing value, triggers
                // the fallback.
                string productRegKey = REGKEY_BASIS_PRODUCT_CODE;
                bundleKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(productRegKey);
                if (null == bundleKey)
                {
                    // fall back to checking the 32 bit registry
                    productRegKey = REGKEY_BASIS_PRODUCT_CODE_WOW;
                    bundleKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(productRegKey);
                    if (null == bundleKey)
                    {
                        throw new InstallException(string.Format("Unable to determine version of BASIS installation.\n\nRegistry Path {0} does not exist in HKEY_LOCAL_MACHINE.", productRegKey));
                    }
                }

                object productCodeValue = bundleKey.GetValue(REGVALUE_BASIS_PRODUCT_CODE);
                if (null == productCodeValue)
                {
                    throw new InstallException(string.Format("Unable to determine version of BASIS installation.\n\nRegistry Value {0} not found in HKEY_LOCAL_MACHINE\\{1}.", REGVALUE_BASIS_PRODUCT_CODE, productRegKey));
                }
                // The cast throws if the value is stored as a non-string registry type; the outer
                // catch turns that into an InstallException.
                string productCodeValueString = (string)productCodeValue;

                XDocument doc = XDocument.Parse(Resources.BASISVersions);
                // An element without the attribute makes Value throw on a null reference, which
                // also ends in an InstallException.
                XElement targetElement = doc.Root.Elements().Where(x => x.Attribute(PRODUCT_CODE).Value == productCodeValueString).FirstOrDefault();
                if (null == targetElement)
                {
                    object productVersionValue = bundleKey.GetValue(REGVALUE_BASIS_PRODUCT_VERSION);
                    if (null == productVersionValue)
                    {
                        throw new InstallException(string.Format("Unable to determine version of BASIS installation.\n\nUnknown Product Code {0} and Version value", productCodeValueString));
                    }
                    string productVersionValueString = (string)productVersionValue;
                    // Only versions longer than four characters are tried, e.g. "12.3.45" is
                    // compared as "12.3"; a value of four characters or fewer goes straight to the
                    // branch check.
                    if (productVersionValueString.Length > 4)
                    {
                        // try this.
                        targetElement = doc.Root.Elements().Where(x => x.Attribute(PRODUCT_VERSION).Value == productVersionValueString.Substring(0, 4)).FirstOrDefault();
                    }

                    if (null == targetElement)
                    {
                        object productBranchValue = bundleKey.GetValue(REGVALUE_BASIS_BRANCH_COMPATIBILITY);
                        if (null == productBranchValue)
                        {
                            throw new InstallException(string.Format("Unable to determine version of BASIS installation.\n\nUnknown Product Code {0}, version value {1} and branch", productCodeValueString, productVersionValueString));
                        }
                        string productBranchValueString = (string)productBranchValue;
                        // Several entries can share a branch value, so this picks the earliest
                        // listed one.
                        targetElement = doc.Root.Elements().Where(x => x.Attribute(BRANCH_COMPATIBILITY).Value == productBranchValueString).FirstOrDefault();
                        if (null == targetElement)
                        {
                            throw new InstallException(string.Format("Unable to determine version of BASIS installation.\n\nUnknown Product Code {0}, version value {1} and branch {2}", productCodeValueString, productVersionValueString, productBranchValueString));
                        }
                    }
                }

                // For example a name attribute of "X.dll" gives
                // "BasisVSeriesSetupActions.Resources.X.dll".
                string rootResourcePath = string.Format("{0}.{1}", RESOURCE_NAMESPACE, targetElement.Attribute(FILE_NAME).Value);
                /* there's a chance this file is being used.  MSI doesn't seem to track
                * whether it's in use.  Let's try a 3 minute dl and wait   */
                DateTime waitStarted = System.DateTime.Now;
                // The condition is checked before each sleep, so an existing file is first deleted
                // after 5 seconds and at most about 36 attempts fit in the 3 minutes; a missing
                // file skips the loop entirely.
                while (File.Exists(target) && (System.DateTime.Now.Subtract(waitStarted).TotalMinutes < 3))
                {
                    // wait 5 seconds
                    Thread.Sleep(5000);

                    // and try to remove it.  this could get ugly.  let it fail.
                    try
                    {
                        File.Delete(target);
                    }
                    catch { }
                }

                // Deletion failures are swallowed in the loop, so the file still being present is
                // the only signal that it stayed locked.
                if (File.Exists(target))
                {
                    throw new InstallException(string.Format("Unable to remove existing {0}.  Manually remove the file and then retry installation.", target));
                }

                // Runs only once the old file is gone, so FileMode.Create writes a fresh file.
                SaveResourceToDisk(rootResourcePath, target);
            }
            catch (Exception ex)
            {
                // Wraps everything, including the InstallExceptions thrown above, keeping only the
                // message.
                throw new InstallException(ex.Message);
            }
            finally
            {
                // The key is closed on every path once it has been opened, including the throws
                // after it.
                if (null != bundleKey)
                {
                    bundleKey.Close();
                }
            }
        }

        /// <summary>
        /// Copies the named manifest resource of this assembly to a file, creating or overwriting
        /// it. Exactly stream.Length bytes are written from a buffer one byte larger. If no
        /// resource has that name, GetManifestResourceStream returns null and the Length access
        /// throws.
        /// </summary>
        public static void SaveResourceToDisk(string ResourceName, string FileToExtractTo)
        {
            using (Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceName))
            {
                using (FileStream localFileStream = new FileStream(FileToExtractTo, FileMode.Create))
                {
                    byte[] fileBytes = new byte[stream.Length + 1];
                    stream.Read(fileBytes, 0, Convert.ToInt32(stream.Length));
                    localFileStream.Write(fileBytes, 0, fileBytes.Length - 1);
                    localFileStream.Flush();
                    localFileStream.Close();
                }
            }

        }

        /// <summary>
        /// Starts or stops the first service whose name matches case-insensitively. STOP acts only
        /// on a Running service and START only on a Stopped one, so pending or paused services are
        /// left alone without error. No matching service returns silently.
        /// </summary>
        public void ManageService(string action, string service)
        {
            action = action.Trim().ToUpper();
            service = service.Trim().ToUpper();

            var serviceList = ServiceController.GetServices();

            foreach (var s in serviceList)
            {
                if (s.ServiceName.ToUpper().Equals(service))
                {
                    if (action.Equals(SERVICE_ACTION_STOP))
                    {
                        if (s.Status != ServiceControllerStatus.Running)
                        {
                            // it's not running
                            break;
                        }

                        try
                        {
                            s.Stop();
                            // WaitForStatus has no timeout here, so the install blocks until the
                            // service reaches Stopped.
                            s.WaitForStatus(ServiceControllerStatus.Stopped);
                        }
                        catch (Exception ex)
                        {
                            throw new InstallException(ex.Message);
                        }
                        break;
                    }

                    if (action.Equals(SERVICE_ACTION_START))
                    {
                        if (s.Status != ServiceControllerStatus.Stopped)
                        {
                            // it's not stopped
                            break;
                        }

                        try
                        {
                            s.Start();
                            s.WaitForStatus(ServiceControllerStatus.Running);
                        }
                        catch (Exception ex)
                        {
                            throw new InstallException(ex.Message);
                        }
                        break;
                    }
                    // An action other than STOP or START, including an empty one, ends the search
                    // once the matching service is found.
                    break;
                }
            }
        }

        /// <summary>
        /// Waits for processes with the given name to exit when action is STOPPED; other actions do
        /// nothing. Names compare case-insensitively against Process.ProcessName, which has no
        /// ".exe" extension. Up to retries checks run, with delay seconds slept after each one that
        /// still finds the process, including the last. Retries of 0 checks nothing and never
        /// throws.
        /// </summary>
        public void VerifyProcess(string action, string process, string message, int retries, int delay)
        {
            action = action.Trim().ToUpper();
            process = process.Trim().ToUpper();

            if (action.Equals(VERIFY_ACTION_STOPPED))
            {
                bool processExists = false;
                for (int i = 0; i < retries; i++)
                {
                    // Reset each round so only the latest process snapshot decides.
                    processExists = false;
                    var processes = Process.GetProcesses();
                    foreach (var p in processes)
                    {
                        if (p.ProcessName.ToUpper().Equals(process))
                        {
                            processExists = true;
                        }
                        // Every Process from GetProcesses is disposed, whether or not it matched.
                        p.Dispose();
                    }

                    if (!processExists)
                    {
                        break;
                    }

                    System.Threading.Thread.Sleep(delay * 1000);
                }

                if (processExists)
                {
                    throw new InstallException(message);
                }
            }
        }

        /// <summary>
        /// Creates Application Data Common Folder with rights for users 
        /// </summary>
        /// <param name="targetFolder"></param>
        private void CreateCommonFolder(string targetFolder)
        {
            
            // targetFolder is relative to the machine-wide application data folder; an absolute
            // path makes Path.Combine return it unchanged.
            string folderPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), targetFolder);

            DirectoryInfo folder = new DirectoryInfo(folderPath);
            if (!folder.Exists)
            {
                folder.Create();
            }

            DirectorySecurity folderRights = folder.GetAccessControl();
            // InheritOnly keeps the rule off the folder itself: the Users group gets full control
            // only over files and subfolders created inside it, through both container and object
            // inheritance.
            folderRights.AddAccessRule(new FileSystemAccessRule("Users",
                                       FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                       PropagationFlags.InheritOnly,
                                       AccessControlType.Allow));
            folder.SetAccessControl(folderRights);

            // Create the logs directory it it doesn't already exist
            folderPath = Path.Combine(folderPath, "logs");
            // logs is created after the rule is saved, so it inherits the Users rule.
            folder = new DirectoryInfo(folderPath);
            if (!folder.Exists)
            {
                folder.Create();
            }
        }

        #region overrides

        /// <summary>
        /// Dispatches on the METHOD parameter after the base install. MANAGESERVICE, REGISTERDLL
        /// and VERIFYPROCESS run their steps, while INSTALL, empty and unknown methods do nothing.
        /// Parameter names are looked up in the installer context, whose keys ignore case.
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            try
            {
                // The base installer's work, including any child installers, runs before this
                // class's step.
                base.Install(stateSaver);
                string method = Context.Parameters["METHOD"];
                if (string.IsNullOrEmpty(method))
                {
                    method = string.Empty;
                }

                if (method.Trim().ToUpper().Equals("MANAGESERVICE"))
                {
                    string service = Context.Parameters["SERVICE"];
                    if (string.IsNullOrEmpty(service))
                    {
                        service = string.Empty;
                        // service needs to be provided
                        return;
                    }

                    string serviceAction = Context.Parameters["ACTION"];
                    if (string.IsNullOrEmpty(serviceAction))
                    {
                        serviceAction = string.Empty;
                    }

                    // A missing ACTION arrives here as empty, which ManageService ignores after
                    // finding the service.
                    this.ManageService(serviceAction, service);
                }
                else if (method.Trim().ToUpper().Equals("REGISTERDLL"))
                {
                    string action = Context.Parameters["ACTION"];
                    if (string.IsNullOrEmpty(action))
                    {
                        // action needs to be provided
                        return;
                    }

                    string target = Context.Parameters["TARGET"];
                    if (string.IsNullOrEmpty(target))
                    {
                        // target needs to be provided
                        return;
                    }

                    this.RegisterDLL(action, target);
                }
                else if (method.Trim().ToUpper().Equals("INSTALL"))
                {
                }
                else if (method.Trim().ToUpper().Equals("VERIFYPROCESS"))
                {
                    string process = Context.Parameters["PROCESS"];
                    if (string.IsNullOrEmpty(process))
                    {
                        process = string.Empty;
                        return;
                    }

                    string processAction = Context.Parameters["ACTION"];
                    if (string.IsNullOrEmpty(processAction))
                    {
                        processAction = string.Empty;
                    }

                    string message = Context.Parameters["MESSAGE"];
                    if (string.IsNullOrEmpty(message))
                    {
                        message = string.Format("Process {0} is still running.  Unable to continue with installation.  Please stop this process and restart the installation.", process);
                    }

                    int retries = VERIFY_PROCESS_DEFAULT_RETRIES;
                    string retriesString = Context.Parameters["RETRIES"];
                    if (!string.IsNullOrEmpty(retriesString))
                    {
                        // A non-numeric value makes int.Parse throw, and the catch below reports
                        // it as an InstallException.
                        retries = int.Parse(retriesString);
                    }

                    int delay = VERIFY_PROCESS_DEFAULT_DELAY;
                    string delayString = Context.Parameters["DELAY"];
                    if (!string.IsNullOrEmpty(delayString))
                    {
                        delay = int.Parse(delayString);
                    }
                    VerifyProcess(processAction, process, message, retries, delay);
                }
            }
            catch (InstallException)
            {
                // InstallExceptions pass through unchanged; any other exception is wrapped so the
                // installer treats it as a step failure.
                throw;
            }
            catch (Exception ex)
            {
                throw new InstallException(ex.Message);
            }
        }

        /// <summary>
        /// Same dispatch as Install for MANAGESERVICE and REGISTERDLL, plus SETACCESS to create the
        /// shared folder; VERIFYPROCESS and INSTALL are not handled here.
        /// </summary>
        public override void Commit(IDictionary stateSaver)
        {
            try
            {
                base.Commit(stateSaver);
                string method = Context.Parameters["METHOD"];
                if (string.IsNullOrEmpty(method))
                {
                    method = string.Empty;
                }

                if (method.Trim().ToUpper().Equals("MANAGESERVICE"))
                {
                    string service = Context.Parameters["SERVICE"];
                    if (string.IsNullOrEmpty(service))
                    {
                        service = string.Empty;
                        // service needs to be provided
                        return;
                    }

                    string serviceAction = Context.Parameters["ACTION"];
                    if (string.IsNullOrEmpty(serviceAction))
                    {
                        serviceAction = string.Empty;
                    }

                    this.ManageService(serviceAction, service);
                }
                else if (method.Trim().ToUpper().Equals("REGISTERDLL"))
                {
                    string action = Context.Parameters["ACTION"];
                    if (string.IsNullOrEmpty(action))
                    {
                        // action needs to be provided
                        return;
                    }

                    string target = Context.Parameters["TARGET"];
                    if (string.IsNullOrEmpty(target))
                    {
                        // target needs to be provided
                        return;
                    }
                    this.RegisterDLL(action, target);
                }
                else if (method.Trim().ToUpper().Equals("SETACCESS"))
                {
                    // Here TARGET names a folder under the common application data folder, not a
                    // library path.
                    string target = Context.Parameters["TARGET"];

                    if (String.IsNullOrEmpty(target))
                    {
                        return;
                    }

                    this.CreateCommonFolder(target);

                }
            }
            catch (InstallException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new InstallException(ex.Message);
            }
        }

        /// <summary>
        /// Same dispatch as Install, with uninstall wording for the default VERIFYPROCESS message.
        /// SETACCESS is not handled, so the shared folder is left in place.
        /// </summary>
        public override void Uninstall(IDictionary stateSaver)
        {
            try
            {
                base.Uninstall(stateSaver);
                string method = Context.Parameters["METHOD"];
                if (string.IsNullOrEmpty(method))
                {
                    method = string.Empty;
                }

                if (method.Trim().ToUpper().Equals("MANAGESERVICE"))
                {
                    string service = Context.Parameters["SERVICE"];
                    if (string.IsNullOrEmpty(service))
                    {
                        service = string.Empty;
                        // service needs to be provided
                        return;
                    }

                    string serviceAction = Context.Parameters["ACTION"];
                    if (string.IsNullOrEmpty(serviceAction))
                    {
                        serviceAction = string.Empty;
                    }

                    this.ManageService(serviceAction, service);
                }
                else if (method.Trim().ToUpper().Equals("REGISTERDLL"))
                {
                    string action = Context.Parameters["ACTION"];
                    if (string.IsNullOrEmpty(action))
                    {
                        // action needs to be provided
                        return;
                    }

                    string target = Context.Parameters["TARGET"];
                    if (string.IsNullOrEmpty(target))
                    {
                        // target needs to be provided
                        return;
                    }
                    this.RegisterDLL(action, target);
                }
                else if (method.Trim().ToUpper().Equals("VERIFYPROCESS"))
                {
                    string process = Context.Parameters["PROCESS"];
                    if (string.IsNullOrEmpty(process))
                    {
                        process = string.Empty;
                        return;
                    }

                    string processAction = Context.Parameters["ACTION"];
                    if (string.IsNullOrEmpty(processAction))
                    {
                        processAction = string.Empty;
                    }

                    string message = Context.Parameters["MESSAGE"];
                    if (string.IsNullOrEmpty(message))
                    {
                        message = string.Format("Process {0} is still running.  Unable to continue with uninstallation.  Please stop this process and retry the uninstallation.", process);
                    }

                    int retries = VERIFY_PROCESS_DEFAULT_RETRIES;
                    string retriesString = Context.Parameters["RETRIES"];
                    if (!string.IsNullOrEmpty(retriesString))
                    {
                        retries = int.Parse(retriesString);
                    }

                    int delay = VERIFY_PROCESS_DEFAULT_DELAY;
                    string delayString = Context.Parameters["DELAY"];
                    if (!string.IsNullOrEmpty(delayString))
                    {
                        delay = int.Parse(delayString);
                    }
                    VerifyProcess(processAction, process, message, retries, delay);
                }
            }
            catch (InstallException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new InstallException(ex.Message);
            }
        }

        /// <summary>
        /// Releases the component container only on an explicit Dispose, then lets the base
        /// installer release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion overrides

        /// <summary>
        /// Creates the container that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
