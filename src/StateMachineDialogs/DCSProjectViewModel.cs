/*
 * Backs the project dialog. It holds three key/value text fields, the migrate choice, the project
 * names with a selection, and the path of a system extract XML file. The extract path starts at
 * SystemExtract.xml in the system data directory when that file exists. The IsDefaultPath setter
 * rebuilds and re-checks that path whenever it becomes true. A browse command lets the user pick
 * another XML file, kept only if AsSystemDataHelper.IsValid approves it; a missing or rejected
 * file brings up a modal localized warning. Accept is enabled once FieldValue1 is filled, plus an
 * existing extract file when NewProject is set.
 */
using ASSystemDataHelper;
using ASWpfAppNavigator;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using WAIASApplicationLibrary;
using WelvaTo.Dialogs;
using WelvaTo.Utilities;
using WelvaTo.ViewModels;
using WAIASDCSStringsLibrary;

namespace WelvaTo.StateMachineDialogs
{
    public class DCSProjectViewModel : AsDialogViewModelBase
    {
        private string _fieldKey1 = "";
        public string FieldKey1
        {
            get
            {
                return _fieldKey1;
            }
            set
            {
                _fieldKey1 = value;
                OnPropertyChanged("FieldKey1");
            }
        }
        private string _fieldValue1 = "";
        public string FieldValue1
        {
            get
            {
                return _fieldValue1;
            }
            set
            {
                _fieldValue1 = value;
                OnPropertyChanged("FieldValue1");
            }
        }
        private string _fieldKey2 = "";
        public string FieldKey2
        {
            get
            {
                return _fieldKey2;
            }
            set
            {
                _fieldKey2 = value;
                OnPropertyChanged("FieldKey2");
            }
        }
        private string _fieldValue2 = "";
        public string FieldValue2
        {
            get
            {
                return _fieldValue2;
            }
            set
            {
                _fieldValue2 = value;
                OnPropertyChanged("FieldValue2");
            }
        }
        private string _fieldKey3 = "";
        public string FieldKey3
        {
            get
            {
                return _fieldKey3;
            }
            set
            {
                _fieldKey3 = value;
                OnPropertyChanged("FieldKey3");
            }
        }
        private string _fieldValue3 = "";
        public string FieldValue3
        {
            get
            {
                return _fieldValue3;
            }
            set
            {
                _fieldValue3 = value;
                OnPropertyChanged("FieldValue3");
            }
        }

        /// <summary>
        /// Set to true first in the constructor. FromProject is its inverse, so both change
        /// notifications are raised together here.
        /// </summary>
        private bool _notMigrate;
        public bool NotMigrate
        {
            get
            {
                return _notMigrate;
            }
            set
            {
                _notMigrate = value;
                OnPropertyChanged("NotMigrate");
                OnPropertyChanged("FromProject");
            }
        }

        public bool FromProject
        {
            get
            {
                return !NotMigrate;
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification. CanAccept reads it to decide whether an
        /// existing extract file is required.
        /// </summary>
        public bool NewProject
        {
            get;
            set;
        }

        /// <summary>
        /// The constructor replaces this with a fresh empty collection, and the dialog window adds
        /// project names to that instance.
        /// </summary>
        private ObservableCollection<string> _projectsList = new ObservableCollection<string>();
        public ObservableCollection<string> ProjectsList
        {
            get
            {
                return _projectsList;
            }
            set
            {
                _projectsList = value;
                OnPropertyChanged("ProjectsList");
            }
        }

        private string _selectedProject;
        public string SelectedProject
        {
            get
            {
                return _selectedProject;
            }
            set
            {
                _selectedProject = value;
                OnPropertyChanged("SelectedProject");
            }
        }

        private string _systemExtractFilePath;
        public string SystemExtractFilePath
        {
            get
            {
                return _systemExtractFilePath;
            }
            set
            {
                _systemExtractFilePath = value;
                OnPropertyChanged("SystemExtractFilePath");
            }
        }

        private bool _isDefaultPath;
        public bool IsDefaultPath
        {
            get
            {
                return _isDefaultPath;
            }
            set
            {
                _isDefaultPath = value;
                // Setting true rebuilds the default extract path and may reset this flag to false
                // if the file is missing. The notification is raised after that check, so bindings
                // see the final value.
                SetDefaultSystemFielPath(_isDefaultPath);
                OnPropertyChanged("IsDefaultPath");
            }
        }
        /// <summary>
        /// Holds the system data directory. It is refreshed on each switch to the default path and
        /// is the browse dialog's starting folder.
        /// </summary>
        private string _defaultFilePath = string.Empty;
        public string DialogOk { get; set; }
        public string DialogCancel { get; set; }

        public string MigrateConfigItemsTitle { get; set; }
        public string NotMigrateTitle { get; set; }
        public string ProjectFileTitle { get; set; }
        public string SystemExtractFileTitle { get; set; }
        public string DefaultPathTitle { get; set; }

        public DCSProjectViewModel()
            : base("", Utility.GetLanguageCode(), true)
        {
            NotMigrate = true;
            ProjectsList = new ObservableCollection<string>();
            LoadStrings();
            _defaultFilePath = ApplicationSetting.GetSystemDataDir();
            SystemExtractFilePath = Path.Combine(_defaultFilePath, "SystemExtract.xml");
            // When the default file exists, assigning true runs SetDefaultSystemFielPath, which
            // rebuilds the same path and checks it again. Otherwise the path is blanked, so
            // CanAccept fails for a new project until a file is chosen.
            if (File.Exists(SystemExtractFilePath))
            {
                IsDefaultPath = true;
            }
            else
            {
                IsDefaultPath = false;
                SystemExtractFilePath = string.Empty;
            }
            // Only Accept is gated, by CanAccept; cancel and search have no condition.
            AcceptCommand = new RelayCommand(p => OnAccept(), p => CanAccept());
            CancelCommand = new RelayCommand(p => OnCancel());
            SearchCommand = new RelayCommand(p => OnSearch());
        }

        /// <summary>
        /// Acts only on true. It rebuilds the extract path from the system data directory. If that
        /// file is missing, it shows a warning with the path filled into the DCS_Msg_FileNotExist
        /// text, then clears the path and resets IsDefaultPath. That nested reset calls back here
        /// with false, which does nothing, so the recursion ends after one level. Example: with no
        /// SystemExtract.xml present, ticking the default box shows the warning and leaves the box
        /// unticked with an empty path.
        /// </summary>
        private void SetDefaultSystemFielPath(bool isDefault)
        {
            if(isDefault)
            {
                _defaultFilePath = ApplicationSetting.GetSystemDataDir();
                SystemExtractFilePath = Path.Combine(_defaultFilePath, "SystemExtract.xml");
                if (!File.Exists(SystemExtractFilePath))
                {
                    string warningMsg = string.Format(StringsHelper.LoadLocalizedString("DCS_Msg_FileNotExist", CurrentCulture), SystemExtractFilePath);
                    ShowWarningMessage(warningMsg);
                    SystemExtractFilePath = string.Empty;
                    IsDefaultPath = false;
                }
            }
        }

        private void LoadStrings()
        {
            // With no culture, the title and button strings stay null.
            if(null == CurrentCulture)
            {
                return;
            }
            MigrateConfigItemsTitle = StringsHelper.LoadLocalizedString("DCS_MigrateConfigItems", CurrentCulture);
            NotMigrateTitle = StringsHelper.LoadLocalizedString("DCS_NotMigrate", CurrentCulture);
            ProjectFileTitle = StringsHelper.LoadLocalizedString("DCS_ProjectFile", CurrentCulture);
            SystemExtractFileTitle = StringsHelper.LoadLocalizedString("DCS_SystemExtractFile", CurrentCulture);
            DefaultPathTitle = StringsHelper.LoadLocalizedString("DCS_DefaultPath", CurrentCulture);
            DialogOk = StringsHelper.LoadLocalizedString("DCS_Ok", CurrentCulture);
            DialogCancel = StringsHelper.LoadLocalizedString("DCS_Cancel", CurrentCulture);
            OnPropertyChanged("MigrateConfigItemsTitle");
            OnPropertyChanged("NotMigrateTitle");
            OnPropertyChanged("ProjectFileTitle");
            OnPropertyChanged("SystemExtractFileTitle");
            OnPropertyChanged("DefaultPathTitle");
            OnPropertyChanged("DialogOk");
            OnPropertyChanged("DialogCancel");
        }

        public RelayCommand AcceptCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }
        public RelayCommand SearchCommand { get; set; }

        /// <summary>
        /// Example: FieldValue1 "A" with NewProject false passes. With NewProject true,
        /// SystemExtractFilePath must also name an existing file, so an empty or deleted path
        /// disables Accept.
        /// </summary>
        private bool CanAccept()
        {
            if (string.IsNullOrEmpty(FieldValue1))
            {
                return false;
            }
            if (NewProject)
            {
                if (string.IsNullOrEmpty(SystemExtractFilePath) || !File.Exists(SystemExtractFilePath))
                {
                    return false;
                }
            }
            return true;
        }

        private void OnAccept()
        {
            Accept();
        }

        private void OnCancel()
        {
            Cancel();
        }

        private void OnSearch()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".xml";
            dlg.Filter = "XML files (.xml)|*.xml";
            dlg.InitialDirectory = _defaultFilePath;
            Nullable<bool> result = dlg.ShowDialog();
            // ShowDialog returns false or null when the user cancels, and then nothing changes.
            if(result == true)
            {
                var fileName = dlg.FileName;
                if(AsSystemDataHelper.IsValid(fileName))
                {
                    // Clearing the flag leaves the path alone, because SetDefaultSystemFielPath
                    // acts only on true, so the chosen file then replaces the default path.
                    IsDefaultPath = false;
                    SystemExtractFilePath = dlg.FileName;
                }
                else
                {
                    // A rejected file blanks the path but leaves IsDefaultPath as it was. The
                    // warning names the rejected file.
                    SystemExtractFilePath = string.Empty;
                    string warningMsg = string.Format(StringsHelper.LoadLocalizedString("DCS_Msg_InvalidXmlFormat", CurrentCulture), fileName);
                    ShowWarningMessage(warningMsg);
                }
            }
        }

        /// <summary>
        /// Shows a modal DCSMessageBox captioned with the localized warning title. Caption and text
        /// are filled only when the box has a non-null view model.
        /// </summary>
        private void ShowWarningMessage(string message)
        {
            var message_Warning = StringsHelper.LoadLocalizedString("DCS_Warning", CurrentCulture);
            var dialog = new WelvaTo.Dialogs.DCSMessageBox();
            var viewModel = (DCSMessageBoxViewModel)dialog.DataContext;
            if (null != viewModel)
            {
                viewModel.Caption = message_Warning;
                viewModel.Text = message;
                viewModel.Visible = false;
            }
            // The handler is attached before the modal ShowDialog and detaches itself on close, so
            // each warning box holds the subscription only while it is open.
            dialog.Closed += WarningDialog_Closed;
            dialog.ShowDialog();
        }

        private void WarningDialog_Closed(object sender, EventArgs e)
        {
            var dialog = sender as WelvaTo.Dialogs.DCSMessageBox;
            if (null == dialog)
            {
                return;
            }
            dialog.Closed -= WarningDialog_Closed;
        }
    }
}
