// Stand-in for Burn's managed host: loads the BA as Burn does, through BootstrapperCore.config and
// the assembly's BootstrapperApplication attribute, in an AppDomain of its own, then runs the
// engine's loop until Quit.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Burn
{
    public static class Host
    {
        /// <summary>
        /// Burn.exe PACKAGE_ID... [/uninstall] [/embedded]
        /// </summary>
        public static int Main(string[] args)
        {
            var engine = new Engine(args.Where(n => !n.StartsWith("/")).ToArray(), Console.Out);
            Load(engine, CreateCommand(args.Contains("/uninstall") ? LaunchAction.Uninstall : LaunchAction.Install,
                args.Contains("/embedded") ? Display.Embedded : Display.Full));
            return engine.Run();
        }

        public static Command CreateCommand(LaunchAction action, Display display)
        {
            // Command's fields are private; Burn fills them from its command line.
            object command = new Command();
            typeof(Command).GetField("action", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, action);
            typeof(Command).GetField("display", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, display);
            return (Command)command;
        }

        /// <summary>
        /// Creates the BA from the folder that Burn.exe runs from and starts it; returns its AppDomain.
        /// </summary>
        public static AppDomain Load(Engine engine, Command command)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            var setup = new AppDomainSetup()
            {
                ApplicationBase = folder,
                ConfigurationFile = Path.Combine(folder, "BootstrapperCore.config"),
            };
            AppDomain domain = AppDomain.CreateDomain("BootstrapperApplication", null, setup);
            var factory = (IBootstrapperApplicationFactory)domain.CreateInstanceAndUnwrap(
                typeof(BootstrapperApplicationFactory).Assembly.FullName, typeof(BootstrapperApplicationFactory).FullName);

            engine.Application = factory.Create(engine, ref command);
            engine.Application.OnStartup();
            return domain;
        }
    }
}
