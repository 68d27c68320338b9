/*
 * Drives the hub view: it loads localized titles for the current culture, offers commands that
 * move the app between states by posting CHANGESTATE on the mediator, and opens the application
 * settings dialog. It listens for CHANGESTATE to set VisualStateName, and for
 * LAYOUTDESIGNLANGUAGECHANGED to swap culture and reload the titles. Accepting the settings dialog
 * stores the language and textbox alignment and posts the language change.
 */
using System.Globalization;
using ASWpfAppNavigator;
using DCSUIComponent;
using System;
using WelvaTo.ApplicationSettings;
using WelvaTo.Utilities;
using WAIASDCSStringsLibrary;
using WAIASDCSUIManager;

namespace WelvaTo.ViewModels
{
    /// <summary>
    /// View model for the hub view.
    /// </summary>
    public class HubViewModel : ViewModelBase
    {
        #region Variables

        string _visualStateName;

        #endregion Variables

        #region Properties

        /// <summary>
        /// Gets or sets the name of the visual state of a given state to be activated when the corresponding state is reached.
        /// </summary>
        public string VisualStateName
        {
            get
            {
                return this._visualStateName;
            }
            set
            {
                // Only a real change raises the notification, so posting the same state twice
                // doesn't retrigger bindings on VisualStateName.
                if (_visualStateName != value)
                {
                    _visualStateName = value;
                    OnPropertyChanged("VisualStateName");
                }
            }
        }

        /// <summary>
        /// Raises no notification; LoadStrings must run after this changes for the titles to
        /// follow.
        /// </summary>
        public CultureInfo CurrentCulture
        {
            get;
            set;
        }

        /// <summary>
        /// Plain auto-properties; LoadStrings raises their notifications itself after setting all
        /// three.
        /// </summary>
        public string ProjectTitle
        { 
            get;
            set;
        }

        public string StateMachineTitle
        {
            get;
            set;
        }

        public string LayoutTitle
        {
            get;
            set;
        }

        #endregion Properties

        #region Methods

        public HubViewModel()
            : base(DCSMediator.Instance)
        {
            // The saved language code is turned into a culture; an unknown code makes the
            // CultureInfo constructor throw, so the view model is not created.
            string languageCode = Utility.GetLanguageCode();
            CurrentCulture = new CultureInfo(languageCode);

            LoadStrings();

            // The command parameter is posted unchecked as the target state name.
            GoToHubStateCommand = new RelayCommand<string>(
                i_State =>
                {
                    PostMediatorMessage(MediatorMessages.CHANGESTATE, i_State);
                }
            );

            // Settings is always available; the state machine and layout commands depend on an
            // open project.
            SettingsCommand = new RelayCommand(p => this.OnSettingsCommand(), p => this.CanExecuteSettingsCommand());
            StateMachineCommand = new RelayCommand(p => this.OnStateMachineCommand(), p => this.CanExecuteStateMachineCommand());
            LayoutCommand = new RelayCommand(p => this.OnLayoutCommand(), p => this.CanExecuteLayoutCommand());

            // Registering here is what routes these two messages to OnMediatorMessageReceived.
            MediatorRegister(MediatorMessages.CHANGESTATE);
            MediatorRegister(MediatorMessages.LAYOUTDESIGNLANGUAGECHANGED);
        }

        protected override void OnMediatorMessageReceived(MediatorMessage message)
        {
            switch (message.MessageID)
            {
                case MediatorMessages.CHANGESTATE:
                    // A message whose contents are not a string is ignored and leaves the visual
                    // state as it was.
                    string contents = message.MessageContents as string;
                    if (contents != null)
                    {
                        VisualStateName = contents;
                    }
                    break;

                case MediatorMessages.LAYOUTDESIGNLANGUAGECHANGED:
                    // Contents that are not a CultureInfo are ignored; otherwise the titles are
                    // reloaded in the new culture.
                    CultureInfo cinfo = message.MessageContents as CultureInfo;
                    if (cinfo != null)
                    {
                        CurrentCulture = cinfo;
                        LoadStrings();
                    }
                    break;
            }
        }
        private void LoadStrings()
        {
            // Without a culture nothing is loaded, and any earlier titles stay in place.
            if (CurrentCulture == null)
            {
                return;
            }
            ProjectTitle = StringsHelper.LoadLocalizedString("DCS_Project",CurrentCulture);
            StateMachineTitle = StringsHelper.LoadLocalizedString("DCS_StateMachine",CurrentCulture);
            LayoutTitle = StringsHelper.LoadLocalizedString("DCS_Layout",CurrentCulture);
            OnPropertyChanged("ProjectTitle");
            OnPropertyChanged("StateMachineTitle");
            OnPropertyChanged("LayoutTitle");
        }

        private bool CanExecuteSettingsCommand()
        {
            return true;
        }

        public void OnSettingsCommand()
        {
            // The caption is taken in the hub's current culture, before the dialog may change it.
            string caption = StringsHelper.LoadLocalizedString("DCS_ApplicationSettings",CurrentCulture);

            ApplicationSettingsDialog appSettingsDlg = new ApplicationSettingsDialog();
            // Direct cast: a DataContext of another type throws here, while a null one just skips
            // the setup.
            ApplicationSettingsViewModel appSettingsVM = (ApplicationSettingsViewModel)appSettingsDlg.DataContext;
            if (appSettingsVM != null)
            {
                appSettingsVM.Caption = caption;
                // The stored alignment is kept as an int and cast to the enum for the dialog.
                appSettingsVM.TextboxAlignType = (DCSUIComponent.Orientation)ApplicationSettings.ApplicationSettings.TextboxAlignType;
            }
            // Subscribed before ShowDialog, which blocks until the dialog closes; the handler
            // unsubscribes itself.
            appSettingsDlg.Closed += new EventHandler(SettingsDialog_Closed);
            appSettingsDlg.ShowDialog();
        }

        private void SettingsDialog_Closed(object sender, EventArgs e)
        {
            ApplicationSettingsDialog appSetting = sender as ApplicationSettingsDialog;
            if (appSetting == null)
            {
                return;
            }

            appSetting.Closed -= new EventHandler(SettingsDialog_Closed);

            // DialogResult is a nullable bool; only an explicit true gets past this check, so a
            // cancel or a plain close keeps the old settings.
            if (appSetting.DialogResult == false || !appSetting.DialogResult.HasValue)
            {
                return;
            }

            ApplicationSettingsViewModel vm = (ApplicationSettingsViewModel)appSetting.DataContext;
            if (vm != null)
            {
                // The language is saved first, then announced so that listeners registered for the
                // message, this hub included, reload their strings; finally the alignment and
                // language are stored in application settings.
                Utility.SetLanguageCode(vm.CurrentCulture.IetfLanguageTag);
                PostMediatorMessage(MediatorMessages.LAYOUTDESIGNLANGUAGECHANGED, vm.CurrentCulture);
                WelvaTo.ApplicationSettings.ApplicationSettings.TextboxAlignType = (int)vm.TextboxAlignType;

                WelvaTo.ApplicationSettings.ApplicationSettings.LanguageCode = vm.CurrentCulture.IetfLanguageTag;
            }
        }

        private bool CanExecuteStateMachineCommand()
        {
            // Returns true only when a project is open.
            return DCSUIManager.Instance.GetCurrentProject() == null ? false : true;

        }

        public void OnStateMachineCommand()
        {
            // The state name travels as a plain string in the message contents of CHANGESTATE.
            PostMediatorMessage(MediatorMessages.CHANGESTATE, "StateMachineDesignViewState");
        }

        private bool CanExecuteLayoutCommand()
        {
            return DCSUIManager.Instance.GetCurrentProject() == null ? false : true;

        }

        public void OnLayoutCommand()
        {
            PostMediatorMessage(MediatorMessages.CHANGESTATE, "LayoutDesignViewState");
        }
        #endregion Methods

        #region Commands
        /// <summary>
        /// Switches the hub to a specific state.
        /// </summary>
        public RelayCommand<string> GoToHubStateCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Opens a window to set the app setting
        /// </summary>
        public RelayCommand SettingsCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Jumps to state machine design view.
        /// </summary>
        public RelayCommand StateMachineCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Jumps to layout design view.
        /// </summary>
        public RelayCommand LayoutCommand
        {
            get;
            set;
        }

        #endregion //Commands
    }
}
