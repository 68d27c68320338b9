/*
 * Builds the project-selection dialog. It copies the given project names into the view model from
 * XAML and preselects the first one. It also hands the window's SetDialogResult to the view model,
 * so the accept and cancel commands close the dialog.
 */
using ASWpfAppNavigator;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace WelvaTo.StateMachineDialogs
{
    /// <summary>
    /// Interaction logic for DCSProjectDialog.xaml
    /// </summary>
    public partial class DCSProjectDialog : AsWindow
    {
        public DCSProjectDialog(IEnumerable<string> projects)
        {
            InitializeComponent();
            DCSProjectViewModel viewModel = (DCSProjectViewModel)DataContext;
            foreach (string value in projects)
            {
                viewModel.ProjectsList.Add(value);
            }
            if(viewModel.ProjectsList.Count > 0)
            {
                viewModel.SelectedProject = viewModel.ProjectsList[0];
            }
            viewModel.SetUpResultAction(SetDialogResult);
        }
    }
}
