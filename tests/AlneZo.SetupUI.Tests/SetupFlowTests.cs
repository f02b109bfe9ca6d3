using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Burn;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;
using Engine = Burn.Engine;

namespace AlneZo.SetupUI.Tests
{
    /// <summary>
    /// Program as Burn loads it, with the Engine stand-in, through planning and Apply until it quits.
    /// </summary>
    public class SetupFlowTests
    {
        [Fact]
        public void InstallPlansAlneZoRepairEndsTheRunningAppAndApplies()
        {
            Process app = StartApp();
            try
            {
                var log = new StringWriter();
                var engine = new Engine(new[] { "AlneZo", "Other" }, log);

                Assert.Equal(0, RunAfterDetection(engine, LaunchAction.Install, Display.Full));
                // Program changes AlneZo's default Present to Repair through the ref state in
                // OnPlanPackageBegin, and leaves Other's default untouched.
                Assert.Equal(RequestState.Repair, engine.PackagePlans["AlneZo"]);
                Assert.Equal(RequestState.Present, engine.PackagePlans["Other"]);
                Assert.Contains("PlanPackageBegin: PackageId=AlneZo, state=Repair", log.ToString());
                Assert.True(app.WaitForExit(5000));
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
                var engine = new Engine(new[] { "AlneZo", "Other" }, new StringWriter());

                Assert.Equal(0, RunAfterDetection(engine, LaunchAction.Uninstall, display));
                Assert.Equal(RequestState.Absent, engine.PackagePlans["AlneZo"]);
                // With Embedded the app must still be running after 1 second (WaitForExit gives
                // false); with Full it must have exited within 5 seconds.
                Assert.Equal(appEnded, app.WaitForExit(appEnded ? 5000 : 1000));
            }
            finally
            {
                EndApp(app);
            }
        }

        [Fact]
        public void FailedApplyQuitsWithItsStatus()
        {
            var engine = new Engine(new[] { "AlneZo" }, new StringWriter());
            engine.FailingPackages.Add("AlneZo");

            // Apply's status for the failing package, 0x80070643, must come back unchanged as
            // Program's exit code.
            Assert.Equal(unchecked((int)0x80070643), RunAfterDetection(engine, LaunchAction.Uninstall, Display.Embedded));
        }

        /// <summary>
        /// Loads Program, carries out its Detect, then asks for Plan(action), as the language
        /// window's Install or an uninstall's DetectComplete does, and runs the engine until Program
        /// quits; returns the exit code that Program quits with.
        /// </summary>
        static int RunAfterDetection(Engine engine, LaunchAction action, Display display)
        {
            // Load calls OnStartup, which is expected to queue a Detect request but not run it;
            // nothing runs until the engine takes requests.
            AppDomain domain = Host.Load(engine, Host.CreateCommand(action, display));
            try
            {
                // RunNext carries out that Detect on this thread, so Program's detect callbacks
                // have finished before Plan is queued.
                Assert.True(engine.RunNext(10000), "Program asked for no Detect");
                engine.Plan(action);
                // Run loops until Quit, so it runs on a task: a Program that never quits fails the
                // test after 10 seconds instead of hanging it.
                Task<int> run = Task.Run(() => engine.Run());
                Assert.True(run.Wait(10000), "Program did not quit");
                return run.Result;
            }
            finally
            {
                // Unloading the domain keeps one test's Program from living on into the next.
                AppDomain.Unload(domain);
            }
        }

        static Process StartApp()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "ZaldatoDesktopApp.exe");
            // Copying the sleep binary under the app's file name gives a process with that name
            // that ends by itself after 60 seconds.
            File.Copy("/bin/sleep", path);
            return Process.Start(new ProcessStartInfo(path, "60") { UseShellExecute = false });
        }

        static void EndApp(Process app)
        {
            if (!app.HasExited)
                app.Kill();
            // The random folder is removed with the copied file; if the process was still alive,
            // Kill ends it first so the file is not in use.
            Directory.Delete(Path.GetDirectoryName(app.StartInfo.FileName), true);
        }
    }
}
