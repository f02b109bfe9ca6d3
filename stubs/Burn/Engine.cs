// Stand-in for Burn's engine, the Windows program that drives a bootstrapper application: it
// answers the calls that the BA and BootstrapperCore make, and carries out Detect, Plan and Apply
// by raising the BA's callbacks, in order, on the thread that runs its loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Burn
{
    public class Engine : MarshalByRefObject, IBootstrapperEngine
    {
        readonly BlockingCollection<Action> requests = new BlockingCollection<Action>();
        readonly string[] packages;
        readonly TextWriter log;
        int? exitCode;

        public Engine(string[] packages, TextWriter log)
        {
            this.packages = packages;
            this.log = TextWriter.Synchronized(log);
        }

        public IBootstrapperApplication Application { get; set; }

        public Dictionary<string, string> StringVariables { get; } = new Dictionary<string, string>();

        /// <summary>
        /// The state that the BA handed back for each package when it was planned.
        /// </summary>
        public Dictionary<string, RequestState> PackagePlans { get; } = new Dictionary<string, RequestState>();

        /// <summary>
        /// Packages whose execution fails, as an MSI that ends with error 1603 does; Apply stops there.
        /// </summary>
        public HashSet<string> FailingPackages { get; } = new HashSet<string>();

        /// <summary>
        /// Carries out the requests in order until Quit, and returns Quit's exit code.
        /// </summary>
        public int Run()
        {
            while (exitCode == null)
            {
                RunNext(Timeout.Infinite);
            }
            return exitCode.Value;
        }

        /// <summary>
        /// Carries out the next request; false when none came within the time.
        /// </summary>
        public bool RunNext(int millisecondsTimeout)
        {
            if (!requests.TryTake(out Action request, millisecondsTimeout))
                return false;

            try
            {
                request();
            }
            catch (Exception exp)
            {
                // Burn goes on after a failed callback.
                Log(LogLevel.Error, "Callback failed: " + exp);
            }
            return true;
        }

        void Request(string name, Action request)
        {
            Log(LogLevel.Standard, "Request: " + name);
            requests.Add(request);
        }

        public void Log(LogLevel level, string wzMessage)
        {
            log.WriteLine("[{0}] {1}", level, wzMessage);
        }

        public void SetVariableString(string wzVariable, IntPtr wzValue)
        {
            string value = Marshal.PtrToStringUni(wzValue);
            StringVariables[wzVariable] = value;
            Log(LogLevel.Standard, string.Format("Setting string variable '{0}' to value '{1}'", wzVariable, value));
        }

        public void Detect(IntPtr hwndParent)
        {
            Request("Detect", () =>
            {
                Application.OnDetectBegin(false, packages.Length);
                foreach (string id in packages)
                {
                    Application.OnDetectPackageBegin(id);
                    // Every package is reported Absent with status 0, whatever is on the machine,
                    // whereas Burn's engine detects each package's real state.
                    Application.OnDetectPackageComplete(id, 0, PackageState.Absent);
                }
                Application.OnDetectComplete(0);
            });
        }

        public void Plan(LaunchAction action)
        {
            Request("Plan " + action, () =>
            {
                Application.OnPlanBegin(packages.Length);
                foreach (string id in packages)
                {
                    RequestState state = action == LaunchAction.Uninstall ? RequestState.Absent : RequestState.Present;
                    Application.OnPlanPackageBegin(id, ref state);
                    PackagePlans[id] = state;
                    Log(LogLevel.Standard, string.Format("Planned package: {0}, state: {1}", id, state));
                    Application.OnPlanPackageComplete(id, 0, PackageState.Absent, state, ActionState.None, ActionState.None);
                }
                Application.OnPlanComplete(0);
            });
        }

        public void Apply(IntPtr hwndParent)
        {
            Request("Apply", () =>
            {
                int status = 0;
                Application.OnApplyBegin();
                Application.OnExecuteBegin(packages.Length);
                for (int i = 0; i < packages.Length && status == 0; i++)
                {
                    Application.OnExecutePackageBegin(packages[i], true);
                    // No package is actually run here, unlike Burn: a package fails only when its
                    // id is in FailingPackages, and the loop's status check then stops, so later
                    // packages get no callbacks.
                    status = FailingPackages.Contains(packages[i]) ? unchecked((int)0x80070643) : 0;
                    Application.OnExecuteProgress(packages[i], 100, (i + 1) * 100 / packages.Length);
                    Application.OnExecutePackageComplete(packages[i], status, ApplyRestart.None, 0);
                }
                Application.OnExecuteComplete(status);
                Application.OnApplyComplete(status, ApplyRestart.None);
            });
        }

        public void Quit(int dwExitCode)
        {
            Request("Quit " + dwExitCode, () => { exitCode = dwExitCode; });
        }

        /// <summary>
        /// The calls from here down throw NotImplementedException, where Burn's engine carries them
        /// out, so a BA that reads variables, formats strings or elevates fails in this stub.
        /// </summary>
        public void CloseSplashScreen() => throw new NotImplementedException();
        public int Elevate(IntPtr hwndParent) => throw new NotImplementedException();
        public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut) => throw new NotImplementedException();
        public void EvaluateCondition(string wzCondition, out bool pf) => throw new NotImplementedException();
        public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut) => throw new NotImplementedException();
        public void GetPackageCount(out int pcPackages) => throw new NotImplementedException();
        public int GetVariableNumeric(string wzVariable, out long pllValue) => throw new NotImplementedException();
        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue) => throw new NotImplementedException();
        public int GetVariableVersion(string wzVariable, out long pqwValue) => throw new NotImplementedException();
        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout) => throw new NotImplementedException();
        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult) => throw new NotImplementedException();
        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult) => throw new NotImplementedException();
        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword) => throw new NotImplementedException();
        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath) => throw new NotImplementedException();
        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash) => throw new NotImplementedException();
        public void SetVariableNumeric(string wzVariable, long llValue) => throw new NotImplementedException();
        public void SetVariableVersion(string wzVariable, long qwValue) => throw new NotImplementedException();
    }
}
