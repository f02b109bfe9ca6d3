/*
 * Bootstrapper application that drives the engine through detect, plan and apply on one WPF
 * dispatcher thread. Run wires the engine events, starts detection, and then pumps the dispatcher
 * until ApplyComplete shuts it down. After detection, any action except uninstall first shows a
 * language dialog, and its result reaches the engine as a string variable. An uninstall plans at
 * once. Planning leads straight to apply, and the apply status becomes the value passed to
 * Engine.Quit.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using AlneZo.SetupUI.Helpers;

namespace AlneZo.SetupUI
{
    class Program : Microsoft.Tools.WindowsInstallerXml.Bootstrapper.BootstrapperApplication
    {
        /// <summary>
        /// Dispatcher of the thread that runs Run; engine callbacks use it to reach the UI and to
        /// stop the loop.
        /// </summary>
        public static Dispatcher BootstrapperDispatcher { get; private set; }

        bool _isDetectrelatedBundle = false;

        /// <summary>
        /// Status stored by ApplyComplete and handed to Engine.Quit once the dispatcher loop ends;
        /// starts at 0.
        /// </summary>
        int _applyStatus = 0;

        protected override void Run()
        {
            BootstrapperDispatcher = Dispatcher.CurrentDispatcher;
            this.DetectComplete += (s, e) =>
            {
                try
                {
                    // Invoke runs the window work synchronously on the dispatcher thread captured
                    // in Run, whichever thread raised the event.
                    BootstrapperDispatcher.Invoke(() =>
                    {
                        MainWindow window = new MainWindow();
                        MainWindowViewModel viewModel = new MainWindowViewModel(window, this);
                        window.DataContext = viewModel;

                        // For an uninstall the window is built but never shown.
                        if (this.Command.Action == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall)
                        {
                            this.Engine.Plan(this.Command.Action);
                        }
                        else
                        {
                            // The page must be set before ShowDialog, because MainWindowViewModel
                            // builds it in its Loaded handler.
                            viewModel.CurrentPage = MainWindowViewModel.ContentPageEnum.SelectLanguageView;

                            if (window.ShowDialog() == true)
                            {
                                this.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Standard,
                                    $"muli-lang={window.Tag}");

                                // The language dialog leaves its chosen code in window.Tag; it is
                                // passed to the engine as the CommandArgs string variable before
                                // planning.
                                this.Engine.StringVariables["CommandArgs"] = window.Tag.ToString();

                                this.Engine.Plan(this.Command.Action);
                            }
                            else
                            {
                                // Closing or cancelling the dialog ends the process with code 0
                                // without planning, so Engine.Quit is not reached.
                                Environment.Exit(0);
                            }
                        }
                    });
                }
                catch (Exception exp)
                {
                    // Any exception from building the window, showing the dialog or calling Plan
                    // is only logged.
                    this.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Standard, exp.ToString());
                }
            };
            this.PlanPackageBegin += (s, e) =>
            {
                if(e.PackageId== "AlneZo" && this.Command.Action != Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall)
                {
                    // Except on uninstall, this package is planned as Repair, whatever state was detected.
                    e.State = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RequestState.Repair;
                }

                this.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Standard, string.Format("PlanPackageBegin: PackageId={0}, state={1}", e.PackageId, e.State));
            };
            this.PlanPackageComplete += (s, e) =>
            {
                this.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Standard, string.Format("PackageId={0}, state={1}, Requested={2}", e.PackageId, e.State, e.Requested));
            };
            this.PlanRelatedBundle += (s, e) =>
            {
                this.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Standard, string.Format("BundleId={0} State={1}", e.BundleId, e.State));
            };


            this.ExecutePackageBegin += (s, e) =>
            {
            };
            this.ExecuteComplete += (s, e) =>
            {
            };

            this.PlanComplete += (s, e) =>
            {
                // The app process is force-killed before apply in every case except an uninstall
                // run in embedded display mode.
                if (Command.Action != Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall || Command.Display != Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Embedded)
                {
                    Cmd.Run("Taskkill /f /im ZaldatoDesktopApp.exe");
                }

                // Apply starts as soon as planning ends, with no parent window handle.
                this.Engine.Apply(IntPtr.Zero);
            };

            this.ApplyBegin += (s, e) =>
            {
            };
            this.ApplyComplete += (s, e) =>
            {
                // Shuts the dispatcher down on its own thread, so Run goes on to quit the engine
                // with Apply's status.
                _applyStatus = e.Status;
                BootstrapperDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(BootstrapperDispatcher.InvokeShutdown));
            };

            this.Engine.Detect();
            Dispatcher.Run();
            this.Engine.Quit(_applyStatus);
        }
    }
}
