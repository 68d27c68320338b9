/*
 * Drives an editor screen for a project's configuration items, each with a name, a data type, a
 * default value and an editable flag. A ProjectSelection mediator message loads the project file
 * and sorts its items into ViewModelList rows. Selecting a row copies its values into the
 * ItemName/ValueType/DefaultValue/IsEditable edit fields, which the Add, Edit and Delete commands
 * then apply to the rows in memory, setting IsDirty. Edit and delete are refused when the state
 * machine or the layout references the item's name. Save pushes the rows into the shared
 * StateMachineCanvasViewModel configuration collection and the layout text boxes, then asks for
 * the project to be written.
 */
using ASWpfAppNavigator;
using AS_DynamicCellSUpervisorData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using DALNEZOApplicationLibraryData;
using WelvaTo.Configuration;
using WelvaTo.Dialogs;
using WelvaTo.StateMachine;
using WelvaTo.Utilities;
using WAIASDCSStringsLibrary;
using WAIASDCSUIManager;
using DCSUIComponent;
using DCS_Common;
using DCS_Common.UIManager;

namespace WelvaTo.ViewModels
{
    public class ConfigurationPortalViewModel : ViewModelBase
    {
        #region Variables

        /// <summary>
        /// Set once by the constructor; nothing else in this class assigns VisualStateName.
        /// </summary>
        private string _visualStateName;
        /// <summary>
        /// Rows bound to the grid. Each row's Count is its 1-based position, and ResetCount
        /// renumbers it after every reorder or removal.
        /// </summary>
        private ObservableCollection<ConfigItemViewModel> _vmlist = new ObservableCollection<ConfigItemViewModel>();
        /// <summary>
        /// Set by add, edit and delete. Cleared when a project loads and after a save. Back
        /// navigation reads it to decide whether to ask about unsaved changes.
        /// </summary>
        private bool _isDirty;

        #endregion

        #region Properties

        /// <summary>
        /// Name of visual state for application
        /// </summary>
        public string VisualStateName
        {
            get
            {
                return _visualStateName;
            }
            set
            {
                if (_visualStateName != value)
                {
                    _visualStateName = value;
                    OnPropertyChanged("VisualStateName");
                }
            }
        }

        /// <summary>
        /// ViewModel List
        /// </summary>
        public ObservableCollection<ConfigItemViewModel> ViewModelList
        {
            get
            {
                return _vmlist;
            }
            set
            {
                // Replacing the collection always raises the change, even when the same instance
                // is assigned.
                _vmlist = value;
                OnPropertyChanged("ViewModelList");
            }
        }

        /// <summary>
        /// current project
        /// </summary>
        public DcsProject CurrentProject
        {
            get { return _currentProject; }
            set
            {
                _currentProject = value;
                OnPropertyChanged("CurrentProject");
                // ProjectName is computed from CurrentProject, so bindings to it must be told to
                // refresh too.
                OnPropertyChanged("ProjectName");
            }
        }

        /// <summary>
        /// DCS App project
        /// </summary>
        public string ProjectName
        {
            get
            {
                // Until a project is selected this is empty, so any mediator message posted before
                // then carries an empty project name.
                return CurrentProject != null ? CurrentProject.ProjectName : string.Empty;
            }
        }

        /// <summary>
        /// Filled only by InitializeDataTypes and exposed without change notification, so bindings
        /// read its contents once.
        /// </summary>
        private readonly List<string> _dataTypes = new List<string>();
        public List<string> DataTypes
        {
            get { return _dataTypes; }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                _isDirty = value;
                OnPropertyChanged("IsDirty");
            }
        }

        /// <summary>
        /// The collection the rows were last built from: the loaded project file's items, or the
        /// shared state-machine collection after a save. Discarding unsaved changes rebuilds the
        /// rows from it.
        /// </summary>
        public AsCfgItemCollection ConfigItems { get; set; }

        private string _itemName;
        /// <summary>
        /// Add and Edit are only enabled while this edit field is non-empty.
        /// </summary>
        public string ItemName
        {
            get { return _itemName; }
            set
            {
                _itemName = value;
                OnPropertyChanged("ItemName");
            }
        }

        private string _valueType;
        public string ValueType
        {
            get { return _valueType; }
            set
            {
                _valueType = value;
                OnPropertyChanged("ValueType");
            }
        }

        private string _defaultValue;
        public string DefaultValue
        {
            get { return _defaultValue; }
            set
            {
                _defaultValue = value;
                OnPropertyChanged("DefaultValue");
            }
        }

        private bool _isEditable;
        public bool IsEditable
        {
            get { return _isEditable; }
            set
            {
                _isEditable = value;
                OnPropertyChanged("IsEditable");
            }
        }

        private ConfigItemViewModel _selectedItem;
        public ConfigItemViewModel SelectedCfgItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedCfgItem");

                // Selecting a row overwrites all four edit fields with its values. Selecting null
                // resets them to empty, STRING and false, so any typed but unapplied input is
                // lost.
                PopulateCurrentItem(_selectedItem);
            }
        }

        // Strings to UI
        public string Configuration { get; set; }
        public string CountTitle { get; set; }
        public string NameTitle { get; set; }
        public string DataTypeTitle { get; set; }
        public string DefaultTitle { get; set; }
        public string EditableTitle { get; set; }
        public string AddConfiguration { get; set; }
        public string Save { get; set; }
        public string SaveAsSampleFile { get; set; }
        public string DeleteTitle { get; set; }
        public string UpdateTitle { get; set; }

        /// <summary>
        /// Each command pairs an action with a predicate. CanSave and CanSaveAs always return true,
        /// so only Add, Edit and Delete depend on the current fields and selection.
        /// </summary>
        public RelayCommand<string> GoBackCommand { get; set; }
        public RelayCommand AddCommand { get; set; }
        public RelayCommand EditCommand { get; set; }
        public RelayCommand DeleteCommand { get; set; }
        public RelayCommand SaveCommand { get; set; }
        public RelayCommand SaveAsCommand { get; set; }
        /// <summary>
        /// Every localized string lookup here uses this culture, so dialogs always follow the
        /// latest LanguageChanged message.
        /// </summary>
        public System.Globalization.CultureInfo CurrentCulture { get; set; }
        #endregion // Properties

        #region Constructor, Destructor

        /// <summary>
        /// The order matters. The culture must exist before LoadStrings runs, because LoadStrings
        /// does nothing while CurrentCulture is null.
        /// </summary>
        public ConfigurationPortalViewModel() : 
            base(DCSMediator.Instance) 
        {

            // Statup visual state
            VisualStateName = "ConfigurationViewState";

            IsDirty = false;

            // Fills the fixed type list before any row or edit field can reference a type.
            InitializeDataTypes();

            ConfigItems = new AsCfgItemCollection();
            // Starts the type field at STRING, the same default PopulateCurrentItem uses when
            // nothing is selected.
            ValueType = "STRING";

            // A language code that .NET does not recognise makes the CultureInfo constructor
            // throw, which aborts construction of this view model.
            string languageCode = Utility.GetLanguageCode();
            CurrentCulture = new System.Globalization.CultureInfo(languageCode);

            LoadStrings();

            // Register mediator: design time project changed, language changed.
            MediatorRegister((int)DCSMessageID.ProjectSelection);
            // These two messages are the only ones OnMediatorMessageReceived handles; anything
            // else it receives is ignored.
            MediatorRegister((int)DCSMessageID.LanguageChanged);
            GoBackCommand = new RelayCommand<string>(OnBackToParentView);
            AddCommand = new RelayCommand((p) => OnAdd(), (p) => CanAdd());
            EditCommand = new RelayCommand((p) => OnEdit(), (p) => CanEdit());
            DeleteCommand = new RelayCommand((p) => OnDelete(), (p) => CanDelete());
            SaveCommand = new RelayCommand((p) => OnSave(), (p) => CanSave());
            SaveAsCommand = new RelayCommand((p) => OnSaveAs(), (p) => CanSaveAs());
        }

        /// <summary>
        /// The UI strings are plain auto-properties, so each one needs an explicit change
        /// notification after it is reloaded. Runs at construction and again on every language
        /// change.
        /// </summary>
        private void LoadStrings()
        {
            if (CurrentCulture == null)
            {
                return;
            }

            Configuration = StringsHelper.LoadLocalizedString("DCS_Configuration", CurrentCulture);
            CountTitle = StringsHelper.LoadLocalizedString("DCS_Count", CurrentCulture);
            NameTitle = StringsHelper.LoadLocalizedString("DCS_Name", CurrentCulture);
            DataTypeTitle = StringsHelper.LoadLocalizedString("DCS_DataType", CurrentCulture);
            DefaultTitle = StringsHelper.LoadLocalizedString("DCS_DefaultValue", CurrentCulture);
            EditableTitle = StringsHelper.LoadLocalizedString("DCS_IsEditable", CurrentCulture);
            AddConfiguration = StringsHelper.LoadLocalizedString("DCS_AddConfiguration", CurrentCulture);
            Save = StringsHelper.LoadLocalizedString("DCS_Save", CurrentCulture);
            SaveAsSampleFile = StringsHelper.LoadLocalizedString("DCS_SaveAsSampleFile", CurrentCulture);
            DeleteTitle = StringsHelper.LoadLocalizedString("DCS_Delete", CurrentCulture);
            UpdateTitle = StringsHelper.LoadLocalizedString("DCS_Update", CurrentCulture);

            OnPropertyChanged("Configuration");
            OnPropertyChanged("CountTitle");
            OnPropertyChanged("NameTitle");
            OnPropertyChanged("DataTypeTitle");
            OnPropertyChanged("DefaultTitle");
            OnPropertyChanged("EditableTitle");
            OnPropertyChanged("AddConfiguration");
            OnPropertyChanged("Save");
            OnPropertyChanged("SaveAsSampleFile");
            OnPropertyChanged("DeleteTitle");
            OnPropertyChanged("UpdateTitle");
        }

        #endregion

        #region Mediator methods

        protected override void OnMediatorMessageReceived(MediatorMessage message)
        {
            // Design time project changed
            if (message.MessageID == (int)DCSMessageID.ProjectSelection)
            {
                // Message 600 carries the project selected at design time. The project's items are
                // then read from <ProjectName>.xml in the DCS files folder.
                DcsProject proj = message.MessageContents as DcsProject;
                // A payload that is not a DcsProject is ignored, and the current project and rows
                // stay as they were.
                if (proj != null)
                {
                    CurrentProject = proj;

                    // DCS file path
                    string folderPath = Utility.GetDefaultDcsFilesPath();
                    // For a project named "Demo" this reads Demo.xml inside the default DCS files
                    // folder.
                    var filePath = Path.Combine(folderPath, CurrentProject.ProjectName + ".xml");

                    // Load from project file
                    DcsProject dcsProj = DCSUIManager.Instance.ReadProjectFile(filePath);
                    // If the file cannot be read, CurrentProject has already changed while the
                    // rows still show the previous project's items.
                    if (dcsProj != null)
                    {
                        ConfigItems = dcsProj.ConfigurationItems;

                        // Sort configuration items
                        AsCfgItemComparer comparer = new AsCfgItemComparer();
                        // Sorting before PopulateUi means the Count numbers follow the comparer's
                        // order.
                        ConfigItems.Sort(comparer);

                        // Freshly loaded rows match the file, so there is nothing to save yet.
                        IsDirty = false;
                        PopulateUi(ConfigItems);
                    }
                }
            }

            // Change language
            else if (message.MessageID == (int)DCSMessageID.LanguageChanged)
            {
                System.Globalization.CultureInfo info = message.MessageContents as System.Globalization.CultureInfo;
                // Only a CultureInfo payload switches the language; other contents leave the
                // strings unchanged.
                if (info != null)
                {
                    CurrentCulture = info;

                    LoadStrings();
                }
            }        
        }

        /// <summary>
        /// Data types of configuration item
        /// </summary>
        private void InitializeDataTypes()
        {
            // Clearing first keeps the list at exactly five entries if this ever runs again. The
            // values are uppercase to match the upper-cased ValueType that PopulateUi gives each
            // row.
            _dataTypes.Clear();
            _dataTypes.Add("BOOLEAN");
            _dataTypes.Add("CHAR");
            _dataTypes.Add("DOUBLE");
            _dataTypes.Add("INTEGER");
            _dataTypes.Add("STRING");
        }

        #endregion

        #region Change configuration

        /// <summary>
        /// Requires a selected row and a non-empty name field, so an edit can never blank a row's
        /// name.
        /// </summary>
        private bool CanEdit()
        {
            return SelectedCfgItem != null && !string.IsNullOrEmpty(ItemName);
        }

        /// <summary>
        /// Applies the edit fields to the selected row in place. Any row referenced by the state
        /// machine or the layout is routed to a warning dialog instead, and
        /// EditInUsedItemDialog_Closed decides what part of the edit is kept.
        /// </summary>
        private void OnEdit()
        {
            if (SelectedCfgItem == null)
            {
                return;
            }

            string oldItemName = SelectedCfgItem.ItemName;
            // IndexOf matches by reference, so the selected object itself must still be in the
            // list.
            var index = ViewModelList.IndexOf(SelectedCfgItem);
            if (index != -1)
            {
                // The usage checks use the row's current name, because references hold that name
                // rather than the one being typed.
                bool isUsedByStateMachine = IsConfigItemInUseByStateMachine(oldItemName);
                bool isUsedByLayout = IsConfigItemInUseByLayout(oldItemName);

                // When both places use the item, the message names both, joined as "<state
                // machine> , <layout>".
                if (isUsedByStateMachine && isUsedByLayout)
                {
                    var used = StringsHelper.LoadLocalizedString("DCS_StateMachine", this.CurrentCulture)
                                        + " , "
                                        + StringsHelper.LoadLocalizedString("DCS_Layout", this.CurrentCulture);
                    ShowEditInUsedItemMessage(oldItemName, used);
                    return;
                }
                if (isUsedByStateMachine)
                {
                    var used = StringsHelper.LoadLocalizedString("DCS_StateMachine", this.CurrentCulture);
                    ShowEditInUsedItemMessage(oldItemName, used);
                    return;
                }
                if (isUsedByLayout)
                {
                    var used = StringsHelper.LoadLocalizedString("DCS_Layout", this.CurrentCulture);
                    ShowEditInUsedItemMessage(oldItemName, used);
                    return;
                }

                // The duplicate check only runs on a rename. Keeping the same name cannot collide
                // with itself, because the selected row is the one holding oldItemName.
                if (oldItemName != ItemName && FoundFromList(ItemName))
                {
                    ShowWarningMessage(ItemName);
                    return;
                }

                // The row is changed where it stands, with no re-sort or renumbering, so a renamed
                // row keeps its position until the next add or save sorts the list.
                ViewModelList[index].ItemName = ItemName;
                ViewModelList[index].ValueType = ValueType;
                ViewModelList[index].DefaultValue = DefaultValue;
                ViewModelList[index].IsEditable = IsEditable;

                IsDirty = true;

                // Post mediator message, project had changed
                PostMediatorMessage(104, ProjectName);
            }
        }

        private bool CanDelete()
        {
            return SelectedCfgItem != null;
        }

        /// <summary>
        /// Removal happens only in DeleteConfirmationDialog_Closed, after the user confirms. Here
        /// the code just blocks items still in use and opens the dialog.
        /// </summary>
        private void OnDelete()
        {
            if (SelectedCfgItem == null)
            {
                return;
            }

            var index = ViewModelList.IndexOf(SelectedCfgItem);
            if (index != -1)
            {
                var itemName = ViewModelList[index].ItemName;

                // Uses the same two usage checks as OnEdit, but reports through the "in use"
                // message, which has no follow-up action.
                bool isUsedByStateMachine = IsConfigItemInUseByStateMachine(itemName);
                bool isUsedByLayout = IsConfigItemInUseByLayout(itemName);

                if (isUsedByStateMachine && isUsedByLayout)
                {
                    var used = StringsHelper.LoadLocalizedString("DCS_StateMachine", this.CurrentCulture)
                                        + " , "
                                        + StringsHelper.LoadLocalizedString("DCS_Layout", this.CurrentCulture);
                    ShowConfigItemInUseMessage(itemName, used);
                    return;
                }
                if (isUsedByStateMachine)
                {
                    var used = StringsHelper.LoadLocalizedString("DCS_StateMachine", this.CurrentCulture);
                    ShowConfigItemInUseMessage(itemName, used);
                    return;
                }
                if (isUsedByLayout)
                {
                    var used = StringsHelper.LoadLocalizedString("DCS_Layout", this.CurrentCulture);
                    ShowConfigItemInUseMessage(itemName, used);
                    return;
                }

                var title = StringsHelper.LoadLocalizedString("DCS_DeleteConfirmation", this.CurrentCulture);
                var message = StringsHelper.LoadLocalizedString("DCS_Msg_DeleteConfirmation", this.CurrentCulture);

                var confDialog = new DCSMessageBox();
                var viewModel = confDialog.DataContext as DCSMessageBoxViewModel;
                if (viewModel != null)
                {
                    viewModel.Caption = title;
                    viewModel.Text = message;
                }

                // The handler is attached before ShowDialog so it is already in place when the
                // dialog closes.
                confDialog.Closed += new EventHandler(DeleteConfirmationDialog_Closed);
                confDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Carries out a confirmed delete, then moves the selection to the row that takes the
        /// deleted row's place.
        /// </summary>
        void DeleteConfirmationDialog_Closed(object sender, EventArgs e)
        {
            var confDialog = sender as DCSMessageBox;
            if (confDialog == null)
            {
                return;
            }

            // Removing a freshly created delegate works because delegates compare equal by target
            // and method. This keeps the dialog from holding a reference back to this view model.
            confDialog.Closed -= new EventHandler(DeleteConfirmationDialog_Closed);

            // Proceeds only on an explicit true. A false or null result leaves the list unchanged.
            if (!confDialog.DialogResult.GetValueOrDefault() || !confDialog.DialogResult.HasValue)
            {
                return;
            }

            // The index is looked up again from the current selection, not carried over from
            // OnDelete.
            var index = ViewModelList.IndexOf(SelectedCfgItem);
            if (index != -1)
            {
                ViewModelList.RemoveAt(index);

                // Reset count
                ResetCount();

                // With four rows, deleting index 1 selects the former third row, which is now at
                // index 1. Deleting the last row selects null, which clears the edit fields.
                SelectedCfgItem = index < ViewModelList.Count ? ViewModelList[index] : null;

                IsDirty = true;

                // Post mediator message, project had changed
                PostMediatorMessage(104, ProjectName);
            }
        }

        /// <summary>
        /// Reset count
        /// </summary>
        private void ResetCount()
        {
            // Numbers rows 1..n as strings in list order; three rows become "1", "2", "3".
            var count = 1;
            foreach (var cfg in ViewModelList)
            {
                cfg.Count = count.ToString();
                count++;
            }
            // Raised even though the collection instance is unchanged, so bindings re-read the
            // renumbered rows.
            OnPropertyChanged("ViewModelList");
        }

        #endregion // Change configuration

        #region Back to parent view

        /// <summary>
        /// Leaving the screen clears the selection first, which resets the edit fields. Unsaved
        /// changes defer navigation to the dialog handler.
        /// </summary>
        private void OnBackToParentView(string i_Obj)
        {
            SelectedCfgItem = null;

            if (IsDirty)
            {
                // Show warning message
                ShowUnsavedChangesDialog();
                return;
            }

            // Navigate to view
            PostMediatorMessage((int)DCSMessageID.ViewStateChange, "StateMachineDesignViewState");
        }

        private void ShowUnsavedChangesDialog()
        {
            var title = StringsHelper.LoadLocalizedString("DCS_Warning", this.CurrentCulture);
            // The DCS_UnsavedChanges text is a format string that receives the project name as its
            // first argument.
            var message = String.Format(StringsHelper.LoadLocalizedString("DCS_UnsavedChanges", this.CurrentCulture), CurrentProject.ProjectName);

            var confDialog = new DCSYesNoCancelDialog();
            var viewModel = confDialog.DataContext as DCSYesNoCancelViewModel;
            if (viewModel != null)
            {
                viewModel.Caption = title;
                viewModel.Text = message;
            }

            confDialog.Closed += new EventHandler(UnsavedChangesDialog_Closed);
            confDialog.ShowDialog();
        }

        /// <summary>
        /// Handles the unsaved-changes prompt. Yes saves and any other answer discards; either way
        /// the view then moves to the state machine design view.
        /// </summary>
        void UnsavedChangesDialog_Closed(object sender, EventArgs e)
        {
            var confDialog = sender as DCSYesNoCancelDialog;
            if (confDialog == null)
            {
                return;
            }

            confDialog.Closed -= new EventHandler(UnsavedChangesDialog_Closed);

            // Returns only when DialogResult is explicitly false. When it is true or null, the
            // handler goes on to read the Yes choice from the dialog's view model.
            if (!confDialog.DialogResult.GetValueOrDefault() && confDialog.DialogResult.HasValue)
            {
                return;
            }

            var dialogViewModel = confDialog.DataContext as DCSYesNoCancelViewModel;
            if (dialogViewModel == null)
            {
                return;
            }

            if (dialogViewModel.IsResultYes)
            {
                SaveConfigurations();
            }
            else
            {
                // Discarding rebuilds the rows from ConfigItems, dropping in-memory adds, edits
                // and deletes.
                PopulateUi(ConfigItems);
            }

            // Navigate to view
            PostMediatorMessage((int)DCSMessageID.ViewStateChange, "StateMachineDesignViewState");
        }
        #endregion // Back to parent view

        #region Save Configuration

        bool CanSave()
        {
            return true;
        }

        /// <summary>
        /// Only asks for confirmation; ConfirmationDialog_Closed performs the save when the result
        /// is true.
        /// </summary>
        void OnSave()
        {
            // Show confirmation message
            var title = StringsHelper.LoadLocalizedString("DCS_SaveConfirmation", this.CurrentCulture);
            var message = StringsHelper.LoadLocalizedString("DCS_Msg_SaveConfig", this.CurrentCulture);

            var confDialog = new DCSMessageBox();
            var viewModel = confDialog.DataContext as DCSMessageBoxViewModel;
            if (viewModel != null)
            {
                viewModel.Caption = title;
                viewModel.Text = message;
            }
            confDialog.Closed += new EventHandler(ConfirmationDialog_Closed);
            confDialog.ShowDialog();

        }

        void ConfirmationDialog_Closed(object sender, EventArgs e)
        {
            var confDialog = sender as DCSMessageBox;
            if (confDialog == null)
            {
                return;
            }

            confDialog.Closed -= new EventHandler(ConfirmationDialog_Closed);

            // Any result other than true, including null, skips the save.
            if (!confDialog.DialogResult.GetValueOrDefault() || !confDialog.DialogResult.HasValue)
            {
                return;
            }

            // Save configurations
            SaveConfigurations();
        }

        /// <summary>
        /// Synchronises the rows into the shared StateMachineCanvasViewModel collection in three
        /// passes. First it removes shared items with no matching row name, then it updates
        /// matching items, then it adds new ones. It finishes by re-sorting both lists and pushing
        /// defaults into the layout.
        /// </summary>
        void SaveConfigurations()
        {
            // Delete configuration item
            List<string> delItem = new List<string>();

            // Check if any configuration item had been deleted
            foreach (var citem in StateMachineCanvasViewModel.Instance().ConfigItems)
            {
                // Shared items with an empty name are never removed by this pass.
                if (String.IsNullOrEmpty(citem.Name))
                {
                    continue;
                }

                // Matching is by exact name. A row renamed from "Speed" to "Rate" leaves "Speed"
                // unmatched, so it is deleted here and "Rate" is added as a new item below.
                var vm = ViewModelList.FirstOrDefault(it => it.ItemName == citem.Name);
                if (vm == null)
                {
                    // This item had been deleted
                    delItem.Add(citem.Name);
                }
            }

            // Delete from list
            foreach (var name in delItem)
            {
                // Names are gathered first and removed afterwards, which keeps the shared
                // collection unchanged while it is being enumerated.
                var item = StateMachineCanvasViewModel.Instance().ConfigItems.FirstOrDefault(it => it.Name == name);
                if (item != null)
                {
                    StateMachineCanvasViewModel.Instance().ConfigItems.Remove(item);
                }
            }

            // Check if any configuration item had been updated or added
            foreach (var vm in ViewModelList)
            {
                // Rows with an empty name are not copied into the shared collection.
                if (String.IsNullOrEmpty(vm.ItemName))
                {
                    continue;
                }

                var item = StateMachineCanvasViewModel.Instance().ConfigItems.FirstOrDefault(it => it.Name == vm.ItemName);
                if (item == null)
                {
                    // Add new configuration item
                    StateMachineCanvasViewModel.Instance().ConfigItems.Add(new AsCfgItem
                    {
                        Name = vm.ItemName,
                        DisplayName = vm.ItemName,
                        ValueType = vm.ValueType,
                        DefaultValue = vm.DefaultValue,
                        Editable = vm.IsEditable
                    });
                }
                else
                {
                    // Update configuration item
                    item.DisplayName = vm.ItemName;
                    // An existing item keeps its Name and takes its display name, type, default
                    // and editable flag from the row.
                    item.ValueType = vm.ValueType;
                    item.DefaultValue = vm.DefaultValue;
                    item.Editable = vm.IsEditable;
                }
            }

            // Reset view model list index
            List<ConfigItemViewModel> viewModelList = new List<ConfigItemViewModel>();
            // The rows are copied into a plain list so they can be sorted, then the observable
            // collection is refilled in the sorted order.
            foreach (var vm in ViewModelList)
            {
                viewModelList.Add(vm);
            }

            // Sort
            ConfigItemVmComparer comparer = new ConfigItemVmComparer();
            viewModelList.Sort(comparer);

            // Update ConfigurationVM List
            ViewModelList.Clear();
            foreach (var vm in viewModelList)
            {
                ViewModelList.Add(vm);
            }

            // Reset count
            ResetCount();

            // Sort
            AsCfgItemComparer compr = new AsCfgItemComparer();
            // The shared collection is sorted with AsCfgItemComparer, the same comparer used when
            // a project loads.
            StateMachineCanvasViewModel.Instance().ConfigItems.Sort(compr);

            // From here on ConfigItems is the shared collection itself, so a later discard
            // repopulates from the saved state. UpdateConfigItemsInLayout reads ConfigItems, so
            // this assignment must come before it.
            ConfigItems = StateMachineCanvasViewModel.Instance().ConfigItems;

            // Update configuration items in layout
            UpdateConfigItemsInLayout();

            // Cleared before the save request is posted, so the back button no longer prompts.
            this.IsDirty = false;

            // Write the project file with the saved items
            PostMediatorMessage((int)DCSMessageID.SaveProject, null);

            // Data items rework
            PostMediatorMessage((int)DCSMessageIdEnum.DCS_POPULATE_TREE, null);
        }

        #endregion // Save Configuration

        #region Save As

        bool CanSaveAs()
        {
            return true;
        }

        /// <summary>
        /// Builds a separate collection from every row, including rows with empty names, and hands
        /// it to the sample writer. It leaves the shared collection, the layout and IsDirty
        /// untouched.
        /// </summary>
        void OnSaveAs()
        {
            // Configuration item collection
            var cfgItems = new AsCfgItemCollection();

            foreach (var vm in ViewModelList)
            {
                cfgItems.Add(new AsCfgItem
                {
                    Name = vm.ItemName,
                    DisplayName = vm.ItemName,
                    ValueType = vm.ValueType,
                    DefaultValue = vm.DefaultValue,
                    Editable = vm.IsEditable
                });
            }

            DcsConfigurationHelper.WriteSampleConfiguration(cfgItems, "");
        }

        #endregion // Save As

        #region Add Configuration

        /// <summary>
        /// Requires only a non-empty name field; duplicates are rejected inside OnAdd.
        /// </summary>
        bool CanAdd()
        {
            return !string.IsNullOrEmpty(ItemName);
        }

        void OnAdd()
        {
            // check if name is already in use
            if (FoundFromList(ItemName))
            {
                // The new name matches an existing row exactly, so only a warning is shown and
                // nothing is added.
                ShowWarningMessage(ItemName);
                return;
            }

            // Add configuration
            var count = ViewModelList.Count + 1;
            // This initial Count is provisional; ResetCount assigns the final number once the list
            // is sorted.
            var vm = new ConfigItemViewModel(count)
            {
                ItemName = ItemName,
                DisplayName = ItemName,
                ValueType = ValueType,
                DefaultValue = DefaultValue,
                IsEditable = IsEditable
            };

            // The rows are copied into a plain list so the new row can be sorted in with
            // ConfigItemVmComparer.
            List<ConfigItemViewModel> list = new List<ConfigItemViewModel>();
            foreach (var item in ViewModelList)
            {
                list.Add(item);
            }
            list.Add(vm);
            ConfigItemVmComparer comparer = new ConfigItemVmComparer();
            list.Sort(comparer);

            // Clearing and refilling raises a change for every row; the selection is restored
            // inside the loop.
            ViewModelList.Clear();
            foreach (var item in list)
            {
                ViewModelList.Add(item);
                // Selects the newly added row. Clearing the list may have cleared the selection
                // and with it the edit fields.
                if (item == vm)
                {
                    SelectedCfgItem = item;
                }
            }

            // Reset count
            ResetCount();

            // Clear item name
            ItemName = string.Empty;

            // The new row exists only in memory until a save. Afterwards the name field is left
            // empty, which disables Add and Edit until a new name is typed.
            IsDirty = true;

            // Post mediator message, project had changed
            PostMediatorMessage(104, ProjectName);
        }

        /// <summary>
        /// Uses ordinal, case-sensitive string equality, so "Speed" and "speed" count as different
        /// names.
        /// </summary>
        private bool FoundFromList(string name)
        {
            return ViewModelList.Any(cfg => cfg.ItemName == name);
        }

        /// <summary>
        /// Formats DCS_Msg_NameInUse with the rejected name. The dialog's result is not used; its
        /// handler only detaches itself.
        /// </summary>
        private void ShowWarningMessage(string name)
        {
            var title = StringsHelper.LoadLocalizedString("DCS_Warning", this.CurrentCulture);
            var message = String.Format(StringsHelper.LoadLocalizedString("DCS_Msg_NameInUse", this.CurrentCulture), name);

            DCSMessageBox warngDialog = new DCSMessageBox();
            var viewModel = warngDialog.DataContext as DCSMessageBoxViewModel;
            if (viewModel != null)
            {
                viewModel.Caption = title;
                viewModel.Text = message;
                viewModel.Visible = false;
            }
            warngDialog.Closed += new EventHandler(WarningDialog_Closed);
            warngDialog.ShowDialog();
        }

        /// <summary>
        /// Only detaches the handler; a name-in-use warning has no follow-up action.
        /// </summary>
        void WarningDialog_Closed(object sender, EventArgs e)
        {
            var warningDialog = sender as DCSMessageBox;
            if (warningDialog == null)
            {
                return;
            }

            warningDialog.Closed -= new EventHandler(WarningDialog_Closed);
        }

        private void ShowConfigItemInUseMessage(string name, string usedBy)
        {
            var title = StringsHelper.LoadLocalizedString("DCS_Warning", this.CurrentCulture);
            var message = String.Format(StringsHelper.LoadLocalizedString("DCS_Msg_ConfigItemInUse", 
                this.CurrentCulture), name, usedBy);

            DCSMessageBox warngDialog = new DCSMessageBox();
            var viewModel = warngDialog.DataContext as DCSMessageBoxViewModel;
            if (viewModel != null)
            {
                viewModel.Caption = title;
                viewModel.Text = message;
                viewModel.Visible = false;
            }
            warngDialog.Closed += new EventHandler(ConfigItemInUseDialog_Closed);
            warngDialog.ShowDialog();
        }

        void ConfigItemInUseDialog_Closed(object sender, EventArgs e)
        {
            var warningDialog = sender as DCSMessageBox;
            if (warningDialog == null)
            {
                return;
            }

            warningDialog.Closed -= new EventHandler(ConfigItemInUseDialog_Closed);
        }

        /// <summary>
        /// Formats DCS_Msg_EditInUsedConfigItem with the item name and the places that use it.
        /// Unlike the other two warnings it sets Visible to true, and its handler reads the dialog
        /// result.
        /// </summary>
        private void ShowEditInUsedItemMessage(string name, string usedBy)
        {
            var title = StringsHelper.LoadLocalizedString("DCS_Warning", this.CurrentCulture);
            var message = String.Format(StringsHelper.LoadLocalizedString("DCS_Msg_EditInUsedConfigItem",
                this.CurrentCulture), name, usedBy);

            DCSMessageBox warngDialog = new DCSMessageBox();
            var viewModel = warngDialog.DataContext as DCSMessageBoxViewModel;
            if (viewModel != null)
            {
                viewModel.Caption = title;
                viewModel.Text = message;
                viewModel.Visible = true;
            }
            warngDialog.Closed += new EventHandler(EditInUsedItemDialog_Closed);
           warngDialog.ShowDialog();
        }

        /// <summary>
        /// Decides what an edit of an in-use item may change. Without confirmation the edit fields
        /// are restored from the row. With confirmation, only the default value and, for
        /// non-BOOLEAN rows, the editable flag are applied.
        /// </summary>
        void EditInUsedItemDialog_Closed(object sender, EventArgs e)
        {
            var warningDialog = sender as DCSMessageBox;
            if (warningDialog == null)
            {
                return;
            }

            warningDialog.Closed -= new EventHandler(EditInUsedItemDialog_Closed);

            var index = ViewModelList.IndexOf(SelectedCfgItem);
            // Any result other than true reloads all four edit fields from the row, discarding the
            // attempted change.
            if (!warningDialog.DialogResult.GetValueOrDefault() || !warningDialog.DialogResult.HasValue)
            {
                if (index != -1)
                {
                    ItemName = ViewModelList[index].ItemName;
                    ValueType = ViewModelList[index].ValueType;
                    DefaultValue = ViewModelList[index].DefaultValue;
                    IsEditable = ViewModelList[index].IsEditable;
                    return;
                }
            }

            // When the user confirms, the name and type fields snap back to the row's values,
            // because an in-use item's name and type cannot change here.
            if (index != -1)
            {
                ItemName = ViewModelList[index].ItemName;
                ValueType = ViewModelList[index].ValueType;
                // For example, an in-use STRING item "Mode" whose type was changed to INTEGER and
                // default from "A" to "B" ends with default "B" and type STRING.
                ViewModelList[index].DefaultValue = DefaultValue;
                // A BOOLEAN row keeps its editable flag, and the field is reset to it. Any other
                // type takes the flag from the field.
                if (ViewModelList[index].ValueType == "BOOLEAN")
                {
                    IsEditable = ViewModelList[index].IsEditable;
                }
                else
                {
                    ViewModelList[index].IsEditable = IsEditable;
                }

                // A confirmed partial edit changes the row, so the project counts as modified.
                IsDirty = true;

                // Post mediator message, project had changed
                PostMediatorMessage(104, ProjectName);
            }
        }
        #endregion // Add New Configuration

        #region Populate UI

        /// <summary>
        /// Rebuilds every row from a configuration collection in its given order. A null collection
        /// leaves the current rows untouched.
        /// </summary>
        private void PopulateUi(IEnumerable<AsCfgItem> items)
        {
            if (items == null)
            {
                return;
            }

            // Populate UI
            ViewModelList.Clear();
            int count = 0;
            foreach (AsCfgItem item in items)
            {
                // Null entries are skipped before the counter advances, so the Count numbers stay
                // contiguous.
                if (item == null)
                {
                    continue;
                }

                count++;
                var vm = new ConfigItemViewModel(count)
                            {
                                ItemName = item.Name,
                                DisplayName = item.DisplayName,
                                ValueType = item.ValueType.ToUpper(),
                                DefaultValue = item.DefaultValue,
                                IsEditable = item.Editable
                            };

                // The type is upper-cased so stored values such as "string" line up with the
                // DataTypes entries.
                ViewModelList.Add(vm);
            }
        }

        private void PopulateCurrentItem(ConfigItemViewModel current)
        {
            // A null row resets the fields to the same defaults the constructor starts with: empty
            // name and default, STRING, and not editable.
            if (current != null)
            {
                ItemName = current.ItemName;
                DefaultValue = current.DefaultValue;
                ValueType = current.ValueType;
                IsEditable = current.IsEditable;
            }
            else
            {
                ItemName = string.Empty;
                DefaultValue = string.Empty;
                ValueType = "STRING";
                IsEditable = false;
            }
        }

        #endregion

        #region Configuration item in use

        /// <summary>
        /// Is configuration item in used by state machine
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool IsConfigItemInUseByStateMachine(string name)
        {
            // Walks every state on the shared state machine canvas and returns true at the first
            // reference. Action stages are searched through their action lists, and transition
            // stages through each transition's actions and triggers.
            ObservableCollection<StateViewModel> stateViewModels = StateMachineCanvasViewModel.Instance().States;

            foreach (StateViewModel stateViewModel in stateViewModels)
            {
                var state = stateViewModel.CurrentState;
                if (state == null)
                {
                    continue;
                }

                // A state with no view-model state is skipped. Every stage of every remaining
                // state is examined until a match is found.
                foreach (AS_Stage stage in state.StageList)
                {
                    // Check pre action/event/post action
                    bool bInUsed = false;
                    if (stage is AS_ActionStage)
                    {
                        var actionStage = stage as AS_ActionStage;
                        bInUsed = InUsedByActions(actionStage.ActionList, name);

                        if (bInUsed)
                        {
                            // Find it
                            return true;
                        }
                    }

                    // This check is separate from the action-stage check, so a stage of both kinds
                    // would be searched both ways.
                    if (stage is AS_TransitionStage)
                    {
                        var transStage = stage as AS_TransitionStage;
                        foreach (var trans in transStage.TransitionList)
                        {
                            bInUsed = InUsedByTransition(trans, name);
                            if (bInUsed)
                            {
                                // Find it
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// An event is searched only through its data list, and returns false after the list
        /// without checking the event itself. Any other data counts when it is itself the
        /// configuration item, or when it is dynamic data sourced from it.
        /// </summary>
        private bool InUsedByAction(AS_Data action, string name)
        {
            if (action == null || string.IsNullOrEmpty(name))
            {
                return false;
            }

            // An event with a null or empty data list cannot reference the item.
            if (action is AS_Event)
            {
                var evt = action as AS_Event;
                if (evt.EventDataList == null || evt.EventDataList.Count == 0)
                {
                    return false;
                }

                foreach (var data in evt.EventDataList)
                {
                    if (data.ObjectType == DCS_DataObjectType.ConfigurationItem && data.Name == name)
                    {
                        return true;
                    }

                    if (data is AS_DynamicData)
                    {
                        var dynadata = data as AS_DynamicData;
                        if (dynadata.sourceData == null)
                        {
                            continue;
                        }

                        if (dynadata.sourceData.ObjectType == DCS_DataObjectType.ConfigurationItem && dynadata.sourceData.Name == name)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            if (action.ObjectType == DCS_DataObjectType.ConfigurationItem && action.Name == name)
            {
                return true;
            }

            // Dynamic data with no source cannot reference the item.
            if (action is AS_DynamicData)
            {
                var dynadata = action as AS_DynamicData;
                if (dynadata.sourceData == null)
                {
                    return false;
                }

                if (dynadata.sourceData.ObjectType == DCS_DataObjectType.ConfigurationItem && dynadata.sourceData.Name == name)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A null list or an empty name returns false, so no empty name is ever reported as in use.
        /// </summary>
        private bool InUsedByActions(List<AS_Data> actions, string name)
        {
            if (actions == null || string.IsNullOrEmpty(name))
            {
                return false;
            }

            foreach (var action in actions)
            {
                var inUsed = InUsedByAction(action, name);
                if (inUsed)
                {
                    // Find it
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An event trigger is searched through its source/destination pairs, and any other trigger
        /// through its own pair. A pair counts only when both sides are non-null, so a match on one
        /// side with the other side missing is not seen.
        /// </summary>
        private bool InUsedByTrigger(AS_Trigger trigger, string name)
        {
            if (trigger == null || string.IsNullOrEmpty(name))
            {
                return false;
            }

            // An event trigger is decided entirely by its data list; its own source and
            // destination are not examined.
            if (trigger is AS_EventTrigger)
            {
                var evt = trigger as AS_EventTrigger;
                if (evt.DataList == null || evt.DataList.Count == 0)
                {
                    return false;
                }

                foreach (var data in evt.DataList)
                {
                    if (data.SrcData != null && data.DestData != null)
                    {
                        if (data.SrcData.ObjectType == DCS_DataObjectType.ConfigurationItem && data.SrcData.Name == name)
                        {
                            return true;
                        }

                        if (data.DestData.ObjectType == DCS_DataObjectType.ConfigurationItem && data.DestData.Name == name)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            if (trigger.SrcData != null && trigger.DestData != null)
            {
                if (trigger.SrcData.ObjectType == DCS_DataObjectType.ConfigurationItem && trigger.SrcData.Name == name)
                {
                    return true;
                }

                if (trigger.DestData.ObjectType == DCS_DataObjectType.ConfigurationItem && trigger.DestData.Name == name)
                {
                    return true;
                }
            }

            return false;
        }

        private bool InUsedByTriggers(List<AS_Trigger> triggers, string name)
        {
            if (triggers == null || string.IsNullOrEmpty(name))
            {
                return false;
            }

            foreach (var trigger in triggers)
            {
                var inUsed = InUsedByTrigger(trigger, name);
                if (inUsed)
                {
                    // Find it
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks the transition's actions first, then its triggers. The empty-name guard lives in
        /// the two helpers it calls.
        /// </summary>
        private bool InUsedByTransition(AS_Transition trans, string name)
        {
            if (trans == null)
            {
                return false;
            }

            var bInUsed = InUsedByActions(trans.actionList, name);
            if (bInUsed)
            {
                return true;
            }

            return InUsedByTriggers(trans.triggerList, name);
        }

        /// <summary>
        /// Backing field for CurrentProject, also read by the layout checks below.
        /// </summary>
        private DcsProject _currentProject;

        /// <summary>
        /// Is configuration item in used by design layout
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool IsConfigItemInUseByLayout(string name)
        {
            // Without a project, a layout or at least one tab the UI manager is not queried, so
            // nothing counts as used by the layout.
            if (CurrentProject == null || CurrentProject.Layout == null || CurrentProject.Layout.Tabs.Count == 0)
            {
                return false;
            }

            // get available UI Data from design
            List<DCSUIData> availableUIData = DCSUIManager.Instance.GetAvailableUIData();
            // Matches on configuration-item data in the manager's available UI data list, then in
            // its editable items list below.
            foreach (DCSUIData data in availableUIData)
            {
                if (data.SourceType == UIDataType.ConfigurationItem
                    && data.Name == name)
                {
                    // Find it
                    return true;
                }
            }

            List<DCSUIData> editableItems = DCSUIManager.Instance.GetEditableItems();
            foreach (DCSUIData data in editableItems)
            {
                if (data.SourceType == UIDataType.ConfigurationItem
                    && data.Name == name)
                {
                    // Find it
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// After a save, copies each configuration item's default value and editable flag onto
        /// every layout text box bound to it by name.
        /// </summary>
        void UpdateConfigItemsInLayout()
        {
            if (CurrentProject == null || CurrentProject.Layout == null || CurrentProject.Layout.Tabs.Count == 0)
            {
                return;
            }

            AsCfgItem item;
            foreach (DCSUITab tab in CurrentProject.Layout.Tabs)
            {
                foreach (DCSUIItem uitem in tab.Items)
                {
                    // Only text boxes bound to configuration-item data are updated; other UI items
                    // and other sources are left unchanged.
                    if (uitem.UIData != null
                        && uitem is DCSUIItemTextBox
                         && uitem.UIData.SourceType == UIDataType.ConfigurationItem)
                    {
                        // A text box bound to a name missing from ConfigItems keeps its previous
                        // value and flag.
                        item = ConfigItems.FirstOrDefault(c => c.Name == uitem.UIData.Name);
                        if (item != null)
                        {
                            // default value
                            uitem.UIData.ItemValue = item.DefaultValue;
                            // Both the bound data and the UI item get the value, so the two stay
                            // in step.
                            uitem.ItemValue = item.DefaultValue;

                            // editable
                            uitem.UIData.IsEditable = item.Editable;
                            uitem.IsEditable = item.Editable;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
