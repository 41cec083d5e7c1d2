// Example host: does the part of the installer (MSI / InstallUtil) that calls the custom actions.
// Usage: BasisInstallActionsExample.exe Install|Commit|Uninstall /METHOD=... /KEY=VALUE ...
using System;
using System.Collections;
using System.Configuration.Install;
using System.Linq;

namespace BasisVSeriesSetupActions
{
    /// <summary>
    /// Runs one installer step per process. The first argument picks Install, Commit or Uninstall,
    /// and the rest become context parameters.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: BasisInstallActionsExample Install|Commit|Uninstall /KEY=VALUE ...");
                return 2;
            }

            BasisInstallActions actions = new BasisInstallActions();
            // Mono's InstallContext keeps "/KEY=VALUE" whole, so the pairs are split here.
            actions.Context = new InstallContext();
            // The first argument is the step name, so only the remaining arguments are parsed as
            // parameters.
            foreach (string arg in args.Skip(1))
            {
                // The split stops at the first '=', so "/MESSAGE=a=b" gives key MESSAGE and value
                // "a=b". A bare "/KEY" stores an empty value, which the actions treat as missing.
                string[] pair = arg.TrimStart('/', '-').Split(new char[] { '=' }, 2);
                actions.Context.Parameters[pair[0]] = (pair.Length > 1) ? pair[1] : "";
            }
            Hashtable state = new Hashtable();

            try
            {
                // Exit codes are 2 for a usage error, 1 when a step throws InstallException, and 0
                // on success.
                switch (args[0].ToUpper())
                {
                    case "INSTALL":
                        actions.Install(state);
                        break;
                    case "COMMIT":
                        actions.Commit(state);
                        break;
                    case "UNINSTALL":
                        actions.Uninstall(state);
                        break;
                    default:
                        Console.Error.WriteLine("unknown step {0}", args[0]);
                        return 2;
                }
            }
            catch (InstallException ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }

            Console.WriteLine("{0} done.", args[0]);
            return 0;
        }
    }
}
