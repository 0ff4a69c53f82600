/*
 * View-model state for a yes/no dialog: it holds a path string and a "for all" flag, each raising
 * change notifications only when its value changes. It also exposes two commands that close the
 * dialog through its DialogResult.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Xceed.Wpf.Toolkit;

namespace BluePrismCnv.ViewModels
{
    public class CleanObjFilesDecisionVM : ObservableObject
    {
        private string objectPath = "";
        public string ObjectPath
        {
            get => objectPath;
            set
            {
                if (string.Equals(objectPath, value, System.StringComparison.Ordinal)) return;
                objectPath = value;
                OnPropertyChanged(nameof(ObjectPath));
            }
        }

        private bool forAllDecision = false;
        public bool ForAllDecision
        {
            get => forAllDecision;
            set
            {
                if (forAllDecision == value) return;
                forAllDecision = value;
                OnPropertyChanged(nameof(ForAllDecision));
            }
        }

        /// <summary>
        /// The command parameter must be the hosting ChildWindow; setting DialogResult to true
        /// reports "yes" to its caller.
        /// </summary>
        public IRelayCommand YesClearFilesCommand { get; } = new RelayCommand<ChildWindow>((ChildWindow decisionWin) =>
        {
            decisionWin.DialogResult = true;
        });

        /// <summary>
        /// Same contract as the yes command, but reports false.
        /// </summary>
        public IRelayCommand NoClearFilesCommand { get; } = new RelayCommand<ChildWindow>((ChildWindow decisionWin) =>
        {
            decisionWin.DialogResult = false;
        });
    }
}
