/*
 * View model for a progress page. It mirrors the engine's overall execution percentage in Progress
 * and holds a title and a launch action, and each of these notifies bindings when set.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Windows;
using AlneZo.SetupUI.Utils;

namespace AlneZo.SetupUI.Views
{
    public class ProgressViewModel : ViewModelBase
    {
        int progress;
        public int Progress
        {
            get => progress;
            set
            {
                progress = value;
                OnPropertyChanged(nameof(Progress));
            }
        }

        LaunchAction action;
        public LaunchAction Action
        {
            get => action;
            set { action = value; OnPropertyChanged(nameof(Action)); }
        }

        string title;
        public string Title
        {
            get => title;
            set { title = value; OnPropertyChanged(nameof(Title)); }
        }

        public ProgressViewModel(FrameworkElement element, BootstrapperApplication bootstrapperApplication) :
            base(element, bootstrapperApplication)
        {
            // With no bootstrapper application there is nothing to subscribe to, and Progress
            // stays 0.
            if (bootstrapperApplication == null)
                return;

            this.BootstrapperApplication.ExecuteProgress += BootstrapperApplication_ExecuteProgress;
        }

        private void BootstrapperApplication_ExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            // Each ExecuteProgress event from the engine overwrites Progress with the overall
            // percentage, which refreshes bound controls.
            this.Progress = e.OverallPercentage;
        }
    }
}
