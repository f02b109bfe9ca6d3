using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Burn;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;
using Engine = Burn.Engine;

namespace AlneZo.SetupUI.Tests
{
    /// <summary>
    /// Program as Burn loads it, with the Engine stand-in, through planning to the request for Apply.
    /// Apply itself is not carried out: Program ends the process when it completes.
    /// </summary>
    public class SetupFlowTests
    {
        [Fact]
        public void InstallPlansAlneZoRepairEndsTheRunningAppAndAsksForApply()
        {
            Process app = StartApp();
            try
            {
                var log = new StringWriter();
                Engine engine = PlanAfterDetection(LaunchAction.Install, Display.Full, log);

                Assert.Equal(RequestState.Repair, engine.PackagePlans["AlneZo"]);
                Assert.Equal(RequestState.Present, engine.PackagePlans["Other"]);
                Assert.Contains("PlanPackageBegin: PackageId=AlneZo, state=Repair", log.ToString());
                Assert.True(app.WaitForExit(5000));
                Assert.Equal("[Standard] Request: Apply", LastRequest(log));
            }
            finally
            {
                EndApp(app);
            }
        }

        [Theory]
        [InlineData(Display.Embedded, false)]
        [InlineData(Display.Full, true)]
        public void UninstallEndsTheRunningAppUnlessEmbedded(Display display, bool appEnded)
        {
            Process app = StartApp();
            try
            {
                var log = new StringWriter();
                PlanAfterDetection(LaunchAction.Uninstall, display, log);

                Assert.Equal(appEnded, app.WaitForExit(appEnded ? 5000 : 1000));
                Assert.Equal("[Standard] Request: Apply", LastRequest(log));
            }
            finally
            {
                EndApp(app);
            }
        }

        /// <summary>
        /// Loads Program, carries out its Detect, then asks for and carries out Plan(action), as
        /// the language window's Install or an uninstall's DetectComplete does.
        /// </summary>
        static Engine PlanAfterDetection(LaunchAction action, Display display, TextWriter log)
        {
            var engine = new Engine(new[] { "AlneZo", "Other" }, log);
            AppDomain domain = Host.Load(engine, Host.CreateCommand(action, display));
            try
            {
                Assert.True(engine.RunNext(10000), "Program asked for no Detect");
                engine.Plan(action);
                Assert.True(engine.RunNext(10000));
                return engine;
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static string LastRequest(StringWriter log)
        {
            return log.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None).Last(n => n.Contains("Request: "));
        }

        static Process StartApp()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "ZaldatoDesktopApp.exe");
            File.Copy("/bin/sleep", path);
            return Process.Start(new ProcessStartInfo(path, "60") { UseShellExecute = false });
        }

        static void EndApp(Process app)
        {
            if (!app.HasExited)
                app.Kill();
            Directory.Delete(Path.GetDirectoryName(app.StartInfo.FileName), true);
        }
    }
}
