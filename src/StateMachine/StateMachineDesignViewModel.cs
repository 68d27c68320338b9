/*
 * Runs the state machine designer screen: it tracks which project's state machine is being edited,
 * whether that machine has unsaved edits, and the localized save text, all through messages on a
 * shared mediator. A StateMachineSelected message binds the project and its state machine,
 * creating one named after the project if none exists, and clears the dirty flag. A
 * StateMachineChanged message sets the flag and forwards the project. Saving shows a confirmation
 * box whose Closed handler posts FileSave. Going back while dirty shows a yes/no/cancel box whose
 * handler either saves or reloads the machine before returning to the hub view.
 */
using System;
using System.Globalization;
using ASWpfAppNavigator;
using WAIASDCSStringsLibrary;
using AS_DynamicCellSUpervisorData;
using AS_ApplicationLibrary;
using WAIASDCSUIManager;
using WelvaTo.Utilities;
using WelvaTo.Dialogs;

namespace WelvaTo.StateMachine
{
    public class StateMachineDesignViewModel : ViewModelBase
    {
        #region Data Members

        private string _visualStateName;

        /// <summary>
        /// The state machine being edited. After a selection or a reload it is the same object as
        /// CurrentProject.StateMachine, so edits to it are edits to the project.
        /// </summary>
        private AS_StateMachine _currentStateMachine;
        /// <summary>
        /// Set by every StateMachineChanged message and cleared by a selection or a save;
        /// OnBackToParentView reads it to decide whether to prompt before leaving.
        /// </summary>
        private bool _isDirty;

        #endregion

        public string VisualStateName
        {
            get { return _visualStateName; }
            set
            {
                // Notifies only on a real change, so setting the same state name again raises
                // nothing.
                if (_visualStateName != value)
                {
                    _visualStateName = value;                                       
                    OnPropertyChanged("VisualStateName");
                }
            }
        }

        public AS_StateMachine CurrentStateMachine
        {
            get
            {
                return _currentStateMachine;
            }
            set
            {
                // StateMachineName is derived from this field, so it is notified here too; there
                // is no equality check, so assigning the same object still raises both
                // notifications.
                _currentStateMachine = value;                
                OnPropertyChanged("CurrentStateMachine");
                OnPropertyChanged("StateMachineName");
            }
        }

        public string StateMachineName
        {
            get
            {
                // Returns an empty string rather than null while nothing is bound, so bindings
                // show a blank name.
                if (_currentStateMachine != null)
                {
                    return _currentStateMachine.Name;
                }

                return string.Empty;
            }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set 
            {
                // Raises IsDirty on every assignment, even when the value is unchanged.
                _isDirty = value;
                OnPropertyChanged("IsDirty");
            }
        }

        public string TempStateMachineName
        {
            get;
            set;
        }

        public bool IsSaveAs
        {
            get;
            set;
        }

        public DcsProject CurrentProject { get; set; }

        public CultureInfo CurrentCulture { get; set; }

        #region Commands

        public RelayCommand<string> GoBackCommand { get; set; }
        
        public string SaveTitle { get; set; }
        public RelayCommand SaveCommand { get; set; }
        public RelayCommand SaveAsCommand { get; set; }

        #endregion

        public StateMachineDesignViewModel()
            : base(DCSMediator.Instance)
        {
            VisualStateName = "StateMachineDesignViewState";
            IsDirty = false;

            // The culture must exist before LoadStrings, which returns without loading anything
            // while CurrentCulture is null; an unrecognized language code makes the CultureInfo
            // constructor throw.
            string languageCode = Utility.GetLanguageCode();
            this.CurrentCulture = new CultureInfo(languageCode);
            LoadStrings();

            // These registrations decide which messages reach OnMediatorMessageReceived, and these
            // three IDs are the only ones it handles.
            MediatorRegister(MessageType.StateMachineSelected);
            MediatorRegister(MessageType.StateMachineChanged);
            MediatorRegister(MessageType.LocalizeStrings);
                         
            GoBackCommand = new RelayCommand<string>(OnBackToParentView);
            // CanSave gates the command, so Save stays disabled until a state machine is bound.
            SaveCommand = new RelayCommand(param => OnSave(), param => CanSave());
        }

        private void LoadStrings()
        {
            if (CurrentCulture == null)
            {
                return;
            }

            SaveTitle = StringsHelper.LoadLocalizedString("DCS_Save", CurrentCulture);
            // SaveTitle is an auto-property with no notification of its own, so the change is
            // raised by hand after each reload.
            OnPropertyChanged("SaveTitle");
        }

        #region Mediator Callback

        protected override void OnMediatorMessageReceived(MediatorMessage message)
        {
            if(message.MessageID == MessageType.StateMachineSelected)
            {
                // The as-cast yields null for contents that are not a DcsProject; CurrentProject
                // then becomes null while CurrentStateMachine and IsDirty keep their old values.
                CurrentProject = message.MessageContents as DcsProject;

                # region Init the data
                if (CurrentProject != null)
                {
                    if (CurrentProject.StateMachine == null)
                    {                        
                        // A project without a state machine gets a new one built from its name,
                        // cell id and comments, and the project's StateMachineName is set to the
                        // same name so the two agree.
                        CurrentProject.StateMachine = new AS_StateMachine(CurrentProject.ProjectName, CurrentProject.CellId, CurrentProject.Comments);
                        CurrentProject.StateMachineName = CurrentProject.ProjectName;

                        CurrentStateMachine = CurrentProject.StateMachine;
                    }
                    else
                    {
                        CurrentStateMachine = CurrentProject.StateMachine;
                    }

                    // A freshly selected machine counts as unchanged until the next
                    // StateMachineChanged message.
                    IsDirty = false;
                    return;
                }
                # endregion
            }
            else if (message.MessageID == MessageType.StateMachineChanged)
            {
                IsDirty = true;
                // Any edit marks the view dirty and passes the current project on under
                // ChangeStateMachineName.
                PostMediatorMessage(MessageType.ChangeStateMachineName, CurrentProject);
            }
            else if (message.MessageID == MessageType.LocalizeStrings)
            {
                CultureInfo culture = message.MessageContents as CultureInfo;

                // Contents that are not a CultureInfo are ignored and the current strings are
                // kept.
                if (culture != null)
                {
                    CurrentCulture = culture;
                    LoadStrings();
                }
            }
        }

        private void OnBackToParentView(string i_Obj)
        {
            // With no pending edits the screen returns straight to the hub view; otherwise
            // navigation waits for the user's answer in UnsavedChangesDialog_Closed.
            if (IsDirty == true)
            {
                ShowUnsavedChangesDialog();
            }
            else
            {
                PostMediatorMessage(MessageType.DisplayState, "HubViewState");
            }
        }

        private bool CanSave()
        {            
            // Saving needs only a bound state machine; it does not require pending edits.
            return (CurrentStateMachine != null);               
        }

        private void OnSave()
        {
            if (CurrentStateMachine == null)
            {
                return;
            }

            IsSaveAs = false;
            
            string caption = StringsHelper.LoadLocalizedString("DCS_SaveConfirmation", CurrentCulture);
            // The localized template receives the state machine name as its first format argument.
            string text = String.Format(StringsHelper.LoadLocalizedString("DCS_Msg_SM_SaveConfirmation", CurrentCulture), CurrentStateMachine.Name);

            DCSMessageBox dialog = new DCSMessageBox();
            // A DataContext of another type makes this cast throw; a null DataContext only skips
            // setting the caption and text.
            DCSMessageBoxViewModel dialogViewModel = (DCSMessageBoxViewModel)dialog.DataContext;

            if (dialogViewModel != null)
            {
                dialogViewModel.Caption = caption;
                dialogViewModel.Text = text;
            }

            // The handler is attached before ShowDialog, which blocks until the box closes, so the
            // result is read in ConfirmationDialog_Closed.
            dialog.Closed += new EventHandler(ConfirmationDialog_Closed);

            dialog.ShowDialog();
        }

        private void ConfirmationDialog_Closed(object sender, EventArgs e)
        {
            DCSMessageBox dialog = sender as DCSMessageBox;

            if (dialog == null)
            {
                return;
            }

            // Detaching the handler means it runs once per dialog and the dialog no longer
            // references this view model.
            dialog.Closed -= ConfirmationDialog_Closed;

            // Only an explicit true result saves; false or no result (window closed) leaves the
            // edits pending.
            if (dialog.DialogResult == null || dialog.DialogResult == false)
            {
                return;
            }

            SaveStateMachine();
                                            
        }

        private void SaveStateMachine()
        {
            // The flag is cleared before the save is requested; the file is written by whichever
            // receiver handles FileSave.
            IsDirty = false;

            PostMediatorMessage(MessageType.FileSave, null);
        }

        private void ShowUnsavedChangesDialog()
        {
            string caption = StringsHelper.LoadLocalizedString("DCS_Warning", CurrentCulture);
            string text = String.Format(StringsHelper.LoadLocalizedString("DCS_UnsavedChanges", CurrentCulture), CurrentStateMachine.Name);

            DCSYesNoCancelDialog dialog = new DCSYesNoCancelDialog();
            DCSYesNoCancelViewModel dialogViewModel = (DCSYesNoCancelViewModel)dialog.DataContext;

            if (dialogViewModel != null)
            {
                dialogViewModel.Caption = caption;
                dialogViewModel.Text = text;
            }

            dialog.Closed += new EventHandler(UnsavedChangesDialog_Closed);

            dialog.ShowDialog();
        }

        private void UnsavedChangesDialog_Closed(object sender, EventArgs e)
        {
            DCSYesNoCancelDialog dialog = sender as DCSYesNoCancelDialog;

            if (dialog == null)
            {
                return;
            }

            dialog.Closed -= UnsavedChangesDialog_Closed;

            // Cancel, or closing the window without an answer, keeps the user on the designer.
            if (dialog.DialogResult != true)
            {
                return;
            }

            // Both Yes and No close the dialog with a true result, so the view model's IsResultYes
            // tells them apart.
            DCSYesNoCancelViewModel viewModel = (DCSYesNoCancelViewModel)dialog.DataContext;

            if (viewModel == null)
            {
                return;
            }

            if (viewModel.IsResultYes == true)
            {
                SaveStateMachine();
            }
            else
            {
                // load the stateMachine in DCSUIManager and update it in CurrentProject and DisplayState
                AS_StateMachine loadedStateMachine = DCSUIManager.Instance.ReLoadStateMachine();
                // The reloaded machine replaces both the view model's copy and the project's copy,
                // discarding the unsaved edits.
                CurrentStateMachine = loadedStateMachine;
                CurrentProject.StateMachine = loadedStateMachine;
                
                // The project is rebroadcast so StateMachineSelected receivers pick up the
                // reloaded machine.
                PostMediatorMessage(MessageType.StateMachineSelected, CurrentProject);
            }

            // Both Yes and No end by returning to the hub view.
            PostMediatorMessage(MessageType.DisplayState, "HubViewState");
        }

        #endregion
    }
}
