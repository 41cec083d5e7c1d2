/*
 * Drives the setup custom actions through the same Context-then-step sequence the installer host
 * uses, and checks what they leave on disk, in the registry and in a regsvr32 log. Each test
 * instance gets its own temporary folder, points REGSVR32_LOG at a log file inside it and puts the
 * stubs folder first on PATH, so the tests can read which arguments each regsvr32 call received.
 * Product writes the three registry values the register step reads to choose a build. Run turns
 * flat name/value pairs into context parameters before calling Install, Commit or Uninstall. The
 * product key is deleted before and after each test so no test sees another test's product.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using BasisVSeriesSetupActions;
using Microsoft.Win32;
using Xunit;

namespace BasisTransport.Tests
{
    /// <summary>
    /// Calls the custom actions as the installer host does: Context, then Install, Commit or
    /// Uninstall. The installed product is the registry key that Mono keeps under /etc/mono/registry.
    /// </summary>
    public class InstallActionsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a distinct folder and its
        /// targets and log never collide with another test's.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "setup-" + Guid.NewGuid().ToString("N"));
        private readonly string m_log;

        public InstallActionsTests()
        {
            Directory.CreateDirectory(m_folder);
            m_log = Path.Combine(m_folder, "regsvr32.log");
            // Environment variables are process-wide and outlive the test, so each constructor
            // overwrites this one and a test only reads its own log.
            Environment.SetEnvironmentVariable("REGSVR32_LOG", m_log);
            // Five parent steps from the test assembly's folder reach the stubs folder; moving the
            // build output changes how many steps are needed.
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "stubs"));
            Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            // Passing false stops the call from throwing when the key is absent, so leftovers from
            // an aborted run are cleared without failing on a machine that never had the key.
            Registry.LocalMachine.DeleteSubKeyTree(BasisInstallActions.REGKEY_BASIS_PRODUCT_CODE, false);
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(BasisInstallActions.REGKEY_BASIS_PRODUCT_CODE, false);
        }

        /// <summary>
        /// Creates or opens the product key and stores the code, version and branch as strings, the
        /// three inputs the register step matches against to pick a build.
        /// </summary>
        private static void Product(string code, string version, string branch)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(BasisInstallActions.REGKEY_BASIS_PRODUCT_CODE))
            {
                key.SetValue(BasisInstallActions.REGVALUE_BASIS_PRODUCT_CODE, code);
                key.SetValue(BasisInstallActions.REGVALUE_BASIS_PRODUCT_VERSION, version);
                key.SetValue(BasisInstallActions.REGVALUE_BASIS_BRANCH_COMPATIBILITY, branch);
            }
        }

        /// <summary>
        /// The parameters alternate name, value, name, value and need an even count, because the
        /// last name's value is read at i + 1. Any step other than Install or Commit runs
        /// Uninstall.
        /// </summary>
        private static void Run(string step, params string[] parameters)
        {
            BasisInstallActions actions = new BasisInstallActions();
            // The Context must be set before the step is called, because every input (METHOD,
            // ACTION, TARGET and so on) reaches the actions only through its Parameters.
            actions.Context = new InstallContext();
            for (int i = 0; i < parameters.Length; i += 2)
            {
                actions.Context.Parameters[parameters[i]] = parameters[i + 1];
            }

            switch (step)
            {
                case "Install":
                    // Each step gets a new, empty saved-state dictionary, so nothing passes from
                    // one Run to the next through that state.
                    actions.Install(new Hashtable());
                    break;
                case "Commit":
                    actions.Commit(new Hashtable());
                    break;
                default:
                    actions.Uninstall(new Hashtable());
                    break;
            }
        }

        /// <summary>
        /// Returns one log line per regsvr32 call. It returns an empty array when the log was never
        /// written, which is how the tests show that no call happened.
        /// </summary>
        private string[] Registered
        {
            get { return File.Exists(m_log) ? File.ReadAllLines(m_log) : new string[0]; }
        }

        [Fact]
        public void RegisterDll_KnownProductCode_WritesThatBuild_AndRunsRegsvr32()
        {
            Product("{E8461246-5EF2-44F7-A051-DF052CC14626}", "9.9.9.9", "M");
            string target = Path.Combine(m_folder, "BASIS.dll");

            // ACTION is given in lower case here and the step still registers, so the value is
            // matched without regard to case.
            Run("Install", "METHOD", "REGISTERDLL", "ACTION", "register", "TARGET", target);

            // Trim removes any trailing line end before the written content is compared.
            Assert.Equal("Placeholder for the product build BASIS_v7.4.dll", File.ReadAllText(target).Trim());
            Assert.Equal(new[] { "/s " + target }, Registered);
        }

        [Fact]
        public void RegisterDll_SeveralTargets_WritesAndRegistersEach()
        {
            Product("{E8461246-5EF2-44F7-A051-DF052CC14626}", "9.9.9.9", "M");
            string first = Path.Combine(m_folder, "a.dll");
            string second = Path.Combine(m_folder, "b.dll");

            // TARGET holds several comma-separated paths. Each one is written and then registered,
            // in the listed order, as the expected log shows.
            Run("Install", "METHOD", "REGISTERDLL", "ACTION", "REGISTER", "TARGET", first + "," + second);

            Assert.Equal("Placeholder for the product build BASIS_v7.4.dll", File.ReadAllText(first).Trim());
            Assert.Equal("Placeholder for the product build BASIS_v7.4.dll", File.ReadAllText(second).Trim());
            Assert.Equal(new[] { "/s " + first, "/s " + second }, Registered);
        }

        [Fact]
        public void RegisterDll_UnknownCodeAndVersion_TheBranchPicksTheFirstMatchingBuild()
        {
            // Neither the code nor the version matches, so the branch value alone decides the
            // build. The step runs through Commit, which takes the same REGISTERDLL path as
            // Install.
            Product("{00000000-0000-0000-0000-000000000000}", "9.9.9.9", "U");
            string target = Path.Combine(m_folder, "BASIS.dll");

            Run("Commit", "METHOD", "REGISTERDLL", "ACTION", "REGISTER", "TARGET", target);

            Assert.Equal("Placeholder for the product build BASIS_v7.4.dll", File.ReadAllText(target).Trim());
        }

        [Fact]
        public void RegisterDll_UnknownBranch_OrNoProductKey_Fails()
        {
            string target = Path.Combine(m_folder, "BASIS.dll");
            // With no product key at all, the step throws before it writes TARGET, and the message
            // names the missing key under HKEY_LOCAL_MACHINE.
            InstallException noKey = Assert.Throws<InstallException>(() => Run("Install", "METHOD", "REGISTERDLL", "ACTION", "REGISTER", "TARGET", target));
            Assert.Contains("does not exist in HKEY_LOCAL_MACHINE", noKey.Message);

            // Here the code, version and branch all fail to match. The error quotes all three
            // values, and neither a file nor a regsvr32 call results.
            Product("{00000000-0000-0000-0000-000000000000}", "9.9.9.9", "X");
            InstallException unknown = Assert.Throws<InstallException>(() => Run("Install", "METHOD", "REGISTERDLL", "ACTION", "REGISTER", "TARGET", target));
            Assert.Contains("Unknown Product Code {00000000-0000-0000-0000-000000000000}, version value 9.9.9.9 and branch X", unknown.Message);
            Assert.False(File.Exists(target));
            Assert.Empty(Registered);
        }

        [Fact]
        public void Unregister_PassesSlashU_ForEachCommaSeparatedTarget_AndWritesNothing()
        {
            string first = Path.Combine(m_folder, "a.dll");
            string second = Path.Combine(m_folder, "b.dll");

            // Unregistering needs no product key and writes no DLL; each comma-separated target
            // gets /s /u.
            Run("Uninstall", "METHOD", "REGISTERDLL", "ACTION", "UNREGISTER", "TARGET", first + "," + second);

            Assert.Equal(new[] { "/s /u " + first, "/s /u " + second }, Registered);
            Assert.False(File.Exists(first));
        }

        [Fact]
        public void RegisterDll_MissingActionOrTarget_EndsQuietly()
        {
            // With ACTION or TARGET left out, the step returns without throwing and calls regsvr32
            // for neither.
            Run("Install", "METHOD", "REGISTERDLL", "TARGET", Path.Combine(m_folder, "BASIS.dll"));
            Run("Install", "METHOD", "REGISTERDLL", "ACTION", "REGISTER");
            Assert.Empty(Registered);
        }

        [Fact]
        public void VerifyProcess_FailsWithMessageWhileTheProcessRuns_AndPassesForAnUnknownName()
        {
            // A real process named sleep stays up for 30 seconds, far longer than two retries with
            // no delay take.
            using (Process sleeper = Process.Start("sleep", "30"))
            {
                try
                {
                    // With RETRIES 2 and DELAY 0 the check gives up at once, and the exception's
                    // message is exactly the MESSAGE parameter.
                    InstallException running = Assert.Throws<InstallException>(() => Run("Install", "METHOD", "VERIFYPROCESS", "ACTION", "STOPPED", "PROCESS", "sleep", "RETRIES", "2", "DELAY", "0", "MESSAGE", "Stop sleep first."));
                    Assert.Equal("Stop sleep first.", running.Message);
                }
                finally
                {
                    // Killing the process and waiting for its exit ensures no sleep process
                    // remains for the unknown-name check or for later tests.
                    sleeper.Kill();
                    sleeper.WaitForExit();
                }
            }

            // No process has this name, so the check returns normally; Uninstall reaches the same
            // VERIFYPROCESS handling as Install.
            Run("Uninstall", "METHOD", "VERIFYPROCESS", "ACTION", "STOPPED", "PROCESS", "no-such-process", "RETRIES", "2", "DELAY", "1");
        }

        [Fact]
        public void VerifyProcess_RetriesThatIsNotANumber_Fails()
        {
            // Assert.Throws needs exactly InstallException, so a RETRIES value that does not parse
            // must surface as that type and not as a format error.
            Assert.Throws<InstallException>(() => Run("Install", "METHOD", "VERIFYPROCESS", "ACTION", "STOPPED", "PROCESS", "sleep", "RETRIES", "many"));
        }

        /// <summary>
        /// Mono has no access rules (PlatformNotSupportedException), so the step fails after the
        /// folder is made.
        /// </summary>
        [Fact]
        public void SetAccess_CreatesTheCommonFolder_ThenStopsAtTheAccessRulesMonoLacks()
        {
            string name = "setup-" + Guid.NewGuid().ToString("N");
            // TARGET is a folder name relative to the common application data folder, and the step
            // creates it there.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), name);
            try
            {
                Assert.Throws<InstallException>(() => Run("Commit", "METHOD", "SETACCESS", "TARGET", name));
                Assert.True(Directory.Exists(folder));
            }
            finally
            {
                // The recursive delete removes the folder the step created even though applying
                // the access rules failed.
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Mono does not implement ServiceController.GetServices, so only the failure and the
        /// missing-service branch can run here.
        /// </summary>
        [Fact]
        public void ManageService_ReachesServiceController_WhichMonoDoesNotImplement()
        {
            // Without a SERVICE parameter, START returns without error. With one, STOP reaches
            // ServiceController, and the platform's failure arrives as an InstallException
            // carrying the not-implemented text.
            Run("Install", "METHOD", "MANAGESERVICE", "ACTION", "START");
            InstallException ex = Assert.Throws<InstallException>(() => Run("Uninstall", "METHOD", "MANAGESERVICE", "SERVICE", "BasisTransport", "ACTION", "STOP"));
            Assert.Contains("not implemented", ex.Message);
        }
    }
}
