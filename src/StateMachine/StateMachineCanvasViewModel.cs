/*
 * Drives the state machine editor's tree. It mirrors an AS_StateMachine model as a tree of view
 * models: states hold entry, exit and transition stages, and those hold actions, transitions,
 * triggers and trigger conditions. Each add, edit and delete updates the model first and then the
 * matching node. Work arrives as WPF commands, which are enabled according to the selected node,
 * and as mediator messages such as project selection, language change, delete and edit requests.
 * Most edits open a modal dialog and finish in its Closed handler. A PROJECT_SELECTED message must
 * arrive before editing, because it sets CurrentProject and CurrentStateMachine, which later steps
 * read. Views are told to redraw by posting UPDATE_VIEW.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using WelvaTo.Dialogs;
using WelvaTo.DragDrop;
using WelvaTo.StateMachineDialogs;
using WAIASDCSStringsLibrary;
using ASSystemDataHelper;
using ASWpfAppNavigator;
using AS_DynamicCellSUpervisorData;
using WelvaTo.Utilities;
using System.Globalization;
using WAIASDCSUIManager;



namespace WelvaTo.StateMachine
{
	/// <summary>
	/// One shared instance is reached through Instance(). SelectedItem, the tree in States and the
	/// loaded project are the state that every command and message handler reads.
	/// </summary>
	public class StateMachineCanvasViewModel : ViewModelBase
	{
		/// <summary>
		/// Holds the last instance constructed. Both Instance() and the constructor write it, so a
		/// view model created directly becomes the one that Instance() returns.
		/// </summary>
		private static StateMachineCanvasViewModel _self;

        /// <summary>
        /// Backing field for CurrentStateMachine. Set it through the property so that
        /// StateMachineName is also announced.
        /// </summary>
        private AS_StateMachine _currentStateMachine;
		/// <summary>
		/// Root nodes of the tree, one per state. They follow the order of
		/// CurrentStateMachine.StateList when rebuilt, and new states are appended.
		/// </summary>
		private ObservableCollection<StateViewModel> _states = new ObservableCollection<StateViewModel>();
        /// <summary>
        /// Backing fields for the flags that the CanAdd checks write as a side effect each time
        /// they are evaluated.
        /// </summary>
        private bool _isTransition;
        private bool _isAction;
        private bool _isTrigger;
        /// <summary>
        /// The state being edited when a name-clash warning was shown, or null when the failed
        /// dialog was adding a new state. It is read when the warning closes.
        /// </summary>
        private AS_State _stateInWarning;

        #region Singleton

		/// <summary>
		/// Creates the instance on the first call. Later calls return whichever instance was
		/// constructed last.
		/// </summary>
		public static StateMachineCanvasViewModel Instance()
		{
            return _self ?? (_self = new StateMachineCanvasViewModel());
        }

        #endregion // Singleton

        #region Constructor

        public StateMachineCanvasViewModel()
			: base(DCSMediator.Instance)
		{
            // Makes this object the shared instance even when it was built without Instance().
            _self = this;

            StageTypes = new List<string>();
            // Fills StageTypes with ENTRY, TRANSITION and EXIT, in that order.
            InitializeStageTypes();

            ConfigItems = new AsCfgItemCollection();
            SystemSnapshot = new AsSystemSnapshot();
		    
            // The culture must be set before LoadStrings runs, because LoadStrings loads nothing
            // while CurrentCulture is null.
            string languageCode = Utility.GetLanguageCode();
            CurrentCulture = new CultureInfo(languageCode);
            LoadStrings();

		    // Go-to-config and add-state are always enabled. The other three enable from the
		    // selected node and, on every evaluation, also set IsTransition, IsAction or
		    // IsTrigger.
		    GoToConfigCommand = new RelayCommand(p => this.OnGoToConfig(), p => this.CanGoToConfig());
            AddStateCommand = new RelayCommand(p => this.OnAddState(), p => this.CanAddState());
            AddTransitionCommand = new RelayCommand(p => this.OnAddTransition(), p => this.CanAddTransition());
            AddActionCommand = new RelayCommand(p => this.OnAddAction(), p => this.CanAddAction());
            AddTriggerCommand = new RelayCommand(p => this.OnAddTrigger(), p => this.CanAddTrigger());
            
            // Only these message IDs reach OnMediatorMessageReceived. UPDATE_VIEW and
            // STTM_SELCHANGED are posted by this class but are not registered here.
            MediatorRegister(DCSMediatorMessageDefs.ADD_STM_ACTION_REQ);
            MediatorRegister(DCSMediatorMessageDefs.ADD_STM_TRIGGER_REQ);
            MediatorRegister(DCSMediatorMessageDefs.DELETE_REQ);
            MediatorRegister(DCSMediatorMessageDefs.EDIT_STTM_REQ);
            MediatorRegister(DCSMediatorMessageDefs.STTM_CHANGED);
            MediatorRegister(DCSMediatorMessageDefs.PROJECT_SELECTED);
            MediatorRegister(DCSMediatorMessageDefs.LANGUAGE_CHANGING_RESPONSE);
            MediatorRegister(DCSMediatorMessageDefs.ADD_STATE_RESPONSE);
        }

        #endregion // Construction

        #region Private methods

        /// <summary>
        /// Refreshes the five localized captions from CurrentCulture. It raises change notices by
        /// hand because the caption properties are plain auto-properties. It runs at construction
        /// and again on each LANGUAGE_CHANGING_RESPONSE.
        /// </summary>
        private void LoadStrings()
        {
            if (CurrentCulture == null)
                return;

            AddStateTitle = StringsHelper.LoadLocalizedString("DCS_AddState", CurrentCulture);
            AddTransitionTitle = StringsHelper.LoadLocalizedString("DCS_AddTransition", CurrentCulture);
            AddActionTitle = StringsHelper.LoadLocalizedString("DCS_AddAction", CurrentCulture);
            AddTriggerTitle = StringsHelper.LoadLocalizedString("DCS_AddTrigger", CurrentCulture);
            Configuration = StringsHelper.LoadLocalizedString("DCS_Configuration", CurrentCulture);
            OnPropertyChanged("AddStateTitle");
            OnPropertyChanged("AddTransitionTitle");
            OnPropertyChanged("AddActionTitle");
            OnPropertyChanged("AddTriggerTitle");
            OnPropertyChanged("Configuration");
        }

        /// <summary>
        /// Clearing first means a repeat call leaves exactly three entries instead of duplicates.
        /// </summary>
        private void InitializeStageTypes()
        {
            StageTypes.Clear();
            StageTypes.Add("ENTRY");
            StageTypes.Add("TRANSITION");
            StageTypes.Add("EXIT");
        }

        /// <summary>
        /// Returns true only when the loaded snapshot holds an event with exactly this name that
        /// lists at least one field, and only the first event with that name is checked. A missing
        /// snapshot, event list or event gives false. For example, an event listing two fields
        /// gives true, while one with an empty FieldsList gives false.
        /// </summary>
        private bool HasEventField(string eventName)
        {
            if (SystemSnapshot == null || SystemSnapshot.Events == null)
                return false;

            AsEvent asEvent = SystemSnapshot.Events.FirstOrDefault(e => e.EventName == eventName);
            if (asEvent == null)
                return false;

            if (asEvent.FieldsList.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called when the tree selection changes, and also with null to clear it. It stores the
        /// node and raises ShowDetails, since that value is computed from SelectedItem. It then
        /// tells the details panel through STTM_SELCHANGED.
        /// </summary>
        public void SetSelectedItem(SmTreeViewModelBase item)
        {
            SelectedItem = item;
            OnPropertyChanged("ShowDetails");

            // for the Details panel
            PostMediatorMessage(DCSMediatorMessageDefs.STTM_SELCHANGED, SelectedItem);
        }

        /// <summary>
        /// Rebuilds the whole tree from the model. It clears States, then adds an expanded node for
        /// each state and, through the helpers, that state's stages and their contents. A null
        /// machine returns before clearing, so the old tree stays. For example, a state with entry,
        /// exit and transition stages yields one state node with three stage nodes beneath it.
        /// </summary>
        private void PopulateStateMachineTree(AS_StateMachine stateMachine)
        {
            if (stateMachine == null)
                return;

            States.Clear();

            foreach (AS_State state in stateMachine.StateList)
            {
                StateViewModel vmState = new StateViewModel(state);
                vmState.IsExpanded = true;
                States.Add(vmState);

                AddStateChildren(vmState);
            }
        }

        /// <summary>
        /// Adds one stage node for each entry of the state's StageList, in list order, and then
        /// fills each stage.
        /// </summary>
        private void AddStateChildren(StateViewModel vmState)
        {
            if (vmState == null || vmState.CurrentState == null)
                return;

            foreach (AS_Stage stage in vmState.CurrentState.StageList)
            {
                StageViewModel vmStage = new StageViewModel(stage, vmState);
                vmState.Children.Add(vmStage);

                AddStageChildren(vmStage);
            }
        }

        /// <summary>
        /// Chooses children by the stage's Type and then casts to the matching stage class; if the
        /// cast fails, the stage is left without children. Entry and exit stages get one action
        /// node per action. A transition stage gets one transition node per transition, each with
        /// its own subtree.
        /// </summary>
        private void AddStageChildren(StageViewModel vmStage)
        {
            if (vmStage == null || vmStage.CurrentStage == null)
                return;

            if (vmStage.CurrentStage.Type == DCS_StageType.ENTRYSTAGE)
            {
                AS_EntryStage entryStage = vmStage.CurrentStage as AS_EntryStage;
                if (entryStage == null)
                    return;

                foreach (AS_Data action in entryStage.ActionList)
                {
                    ActionViewModel vmAction = new ActionViewModel(action, vmStage);
                    vmStage.Children.Add(vmAction);
                }
            }
            else if (vmStage.CurrentStage.Type == DCS_StageType.EXITSTAGE)
            {
                AS_ExitStage exitStage = vmStage.CurrentStage as AS_ExitStage;
                if (exitStage == null)
                    return;

                foreach (AS_Data action in exitStage.ActionList)
                {
                    ActionViewModel vmAction = new ActionViewModel(action, vmStage);
                    vmStage.Children.Add(vmAction);
                }
            }
            else if (vmStage.CurrentStage.Type == DCS_StageType.TRANSITIONSTAGE)
            {
                AS_TransitionStage transStage = vmStage.CurrentStage as AS_TransitionStage;
                if (transStage == null)
                    return;

                foreach (AS_Transition transition in transStage.TransitionList)
                {
                    TransitionViewModel vmTrans = new TransitionViewModel(transition, vmStage, 0);
                    vmStage.Children.Add(vmTrans);

                    AddTransitionChildren(vmTrans);
                }
            }
        }

        /// <summary>
        /// Gives every transition exactly two group nodes, Triggers first and then Actions, even
        /// when both lists are empty. This means there is always a node to select when adding a
        /// trigger or an action. The resulting shape is transition, then Triggers, then trigger,
        /// then its conditions; and transition, then Actions, then action.
        /// </summary>
        private void AddTransitionChildren(TransitionViewModel vmTrans)
        {
            if (vmTrans == null || vmTrans.CurrentTransition == null)
                return;

            TriggersViewModel vmTriggers = new TriggersViewModel(vmTrans);
            vmTrans.Children.Add(vmTriggers);

            // The data conditions held inside an event trigger become its child nodes.
            foreach (AS_Trigger trigger in vmTrans.CurrentTransition.triggerList)
            {
                TriggerViewModel vmTrigger = new TriggerViewModel(trigger, vmTriggers);
                vmTriggers.Children.Add(vmTrigger);
                AS_EventTrigger eventTrig = trigger as AS_EventTrigger;
                if (eventTrig != null)
                {
                    foreach (AS_DataTrigger condition in eventTrig.DataList)
                    {
                        vmTrigger.Children.Add(new TriggerViewModel(condition, vmTrigger));
                    }
                }
            }

            ActionsViewModel vmActions = new ActionsViewModel(vmTrans);
            vmTrans.Children.Add(vmActions);

            foreach (AS_Data action in vmTrans.CurrentTransition.actionList)
            {
                ActionViewModel vmAction = new ActionViewModel(action, vmActions);
                vmActions.Children.Add(vmAction);
            }
        }

		/// <summary>
		/// Returns false when nothing is selected, and for state, stage and transition nodes and
		/// the Triggers and Actions group nodes. Action nodes, trigger nodes (including conditions)
		/// and any other node type give true.
		/// </summary>
		private bool GetShowDetails()
		{
            if (SelectedItem == null)
                return false;

            if ((SelectedItem is StageViewModel) ||
                (SelectedItem is ActionsViewModel) ||
                (SelectedItem is TriggersViewModel))
            {
                return false;
            }

            if (SelectedItem is StateViewModel ||
                SelectedItem is TransitionViewModel)
            {
                return false;
            }

            return true;
        }

        #endregion // Private methods

        #region Overriden methods

        /// <summary>
        /// Dispatches each registered message by its ID. A payload of the wrong type is ignored.
        /// The exception is ADD_STM_TRIGGER_REQ, which then only expands the selected node and
        /// refreshes the view.
        /// </summary>
        protected override void OnMediatorMessageReceived(MediatorMessage message)
        {
            if (message.MessageID == DCSMediatorMessageDefs.ADD_STM_ACTION_REQ)
            {
                // AddAction places the action according to whichever node is selected when this
                // message arrives.
                AS_Data action = message.MessageContents as AS_Data;
                if (action != null)
                    AddAction(action);
            }
            else if (message.MessageID == DCSMediatorMessageDefs.ADD_STM_TRIGGER_REQ)
            {
                AS_Trigger trigger = message.MessageContents as AS_Trigger;
                if (trigger != null)
                    AddTrigger(trigger);
                else if (SelectedItem != null)
                {
                    // expand all children on selected item
                    SelectedItem.IsExpanded = true;
                    PostMediatorMessage(DCSMediatorMessageDefs.UPDATE_VIEW, null);
                }
            }
            else if (message.MessageID == DCSMediatorMessageDefs.DELETE_REQ)
            {
                // This only opens a confirmation box. The removal happens once that box closes
                // with OK.
                DeleteSelectedItem();
            }
            else if (message.MessageID == DCSMediatorMessageDefs.EDIT_STTM_REQ)
            {
                // Opens the edit dialog that matches the selected node's type.
                EditSelectedItem();
            }
            else if (message.MessageID == DCSMediatorMessageDefs.STTM_CHANGED)
            {
                PostMediatorMessage(DCSMediatorMessageDefs.UPDATE_VIEW, null);
            }
            else if (message.MessageID == DCSMediatorMessageDefs.PROJECT_SELECTED)
            {
                // Switches the editor to the new project. A project without a stored machine gets
                // a fresh one named after the project, carrying its cell id and comments, and its
                // StateMachineName is set to match.
                DcsProject project = message.MessageContents as DcsProject;
                if (project != null)
                {
                    CurrentProject = project;
                    CurrentStateMachine = project.StateMachine;

                    if (CurrentProject.StateMachine == null)
                    {
                        // no state machine stored, create new one
                        CurrentProject.StateMachine = new AS_StateMachine(CurrentProject.ProjectName,
                                                                          CurrentProject.CellId,
                                                                          CurrentProject.Comments);
                        CurrentProject.StateMachineName = CurrentProject.ProjectName;
                        CurrentStateMachine = CurrentProject.StateMachine;
                    }
                    else
                        CurrentStateMachine = CurrentProject.StateMachine;

                    // populate tree
                    PopulateStateMachineTree(CurrentStateMachine);
                    // Must run after CurrentProject is set: the project file is located by the
                    // project name.
                    SetSystemAndConfigData();
                    // Cleared directly, so unlike SetSelectedItem this neither raises ShowDetails
                    // nor posts STTM_SELCHANGED.
                    SelectedItem = null;
                }

            }
            else if (message.MessageID == DCSMediatorMessageDefs.LANGUAGE_CHANGING_RESPONSE)
            {
                // Only a CultureInfo payload switches the language. The captions reload at once,
                // and the dialogs read CurrentCulture each time they open.
                CultureInfo cultureInfo = message.MessageContents as CultureInfo;
                if (cultureInfo != null)
                {
                    CurrentCulture = cultureInfo;
                    LoadStrings();
                }
            }
            else if (message.MessageID == DCSMediatorMessageDefs.ADD_STATE_RESPONSE)
            {
                // A state built elsewhere is appended to both the model and the tree, and its
                // existing stages and their contents become child nodes. CurrentStateMachine must
                // already be set, which a prior PROJECT_SELECTED does.
                AS_State state = message.MessageContents as AS_State;
                if (state != null)
                {
                    CurrentStateMachine.StateList.Add(state);

                    StateViewModel vmState = new StateViewModel(state);
                    vmState.IsExpanded = true;
                    States.Add(vmState);

                    AddStateChildren(vmState);
                    
                    PostMediatorMessage(DCSMediatorMessageDefs.UPDATE_VIEW, null);
                }
            }
        }
        #endregion // Overriden methods

        #region Private methods

        /// <summary>
        /// Reads the project's own file, {DCS files folder}\{project name}.xml, where the project
        /// list writes it. If the file yields no project the previous snapshot and items are kept.
        /// </summary>
        private void SetSystemAndConfigData()
        {
            // For example, a project named Cell1 is read from Cell1.xml inside the default DCS
            // files folder.
            string filePath = Path.Combine(Utility.GetDefaultDcsFilesPath(), CurrentProject.ProjectName + ".xml");
            DcsProject project = DCSUIManager.Instance.ReadProjectFile(filePath);
            if (project != null)
            {
                SystemSnapshot = project.SystemSnapshot;
                ConfigItems = project.ConfigurationItems;
            }
        }

        #endregion // Private methods

        #region CanCanExecute/Execute methods

        /// <summary>
        /// Adding a state needs no selection, so this command is always enabled.
        /// </summary>
        private bool CanAddState()
        {
            return true;
        }

        private void OnAddState()
        {
            ShowStateDialog(true, null);
        }

        /// <summary>
        /// Opens the modal state dialog, either to create a state (with state null) or to edit one;
        /// the result is applied in StateInputDialog_Closed. Comments is cleared before LoadState
        /// runs, so an edit keeps whatever LoadState sets and a create starts blank.
        /// </summary>
        private void ShowStateDialog(bool isCreate, AS_State state)
        {
            string title = StringsHelper.LoadLocalizedString("DCS_UserInput", CurrentCulture);
            string field1 = StringsHelper.LoadLocalizedString("DCS_StateName", CurrentCulture);
            string field2 = StringsHelper.LoadLocalizedString("DCS_StateType", CurrentCulture);

            DCSStateDialog dlg = new DCSStateDialog(isCreate);
            DCSStateViewModel vm = (DCSStateViewModel)dlg.DataContext;
            if (vm != null)
            {
                vm.Caption = title;
                vm.FieldKey1 = field1;
                vm.FieldKey2 = field2;
                vm.Comments = string.Empty;
                if (!isCreate)
                    vm.LoadState(state);
            }
            // The handler is attached before ShowDialog, which blocks until the dialog closes.
            dlg.Closed += StateInputDialog_Closed;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Applies the state dialog's result. The handler unhooks itself first so that it runs once
        /// per dialog. A false or missing DialogResult counts as cancel.
        /// </summary>
        private void StateInputDialog_Closed(object sender, EventArgs e)
        {
            DCSStateDialog dlg = sender as DCSStateDialog;
            if (dlg == null)
                return;

            dlg.Closed -= this.StateInputDialog_Closed;
            if (dlg.DialogResult == false || !dlg.DialogResult.HasValue)
                return;

            string name = string.Empty;
            string type = string.Empty;
            // These defaults apply when the dialog has no view model. In that case the name check
            // is skipped and the warning path runs with an empty name.
            bool removeEvents = true;
            string comments = string.Empty;
            DCSStateViewModel vm = (DCSStateViewModel)dlg.DataContext;
            if (vm != null)
            {
                name = vm.FieldValue1;
                type = vm.FieldValue2;
                removeEvents = vm.RemoveEvents;
                comments = vm.Comments;
            }

            // A clash sends control to the warning box instead, and closing that box with OK
            // reopens this dialog.
            if (vm != null && IsStateNameValid(name, vm.CurrentState))
            {
                if (vm.IsCreate)
                    AddState(name, type, removeEvents, comments);
                else
                {
                    string oldName = vm.CurrentState.Name;
                    // The tree node is found by db_ID before the model name changes, so the rename
                    // cannot break the match.
                    StateViewModel state = States.FirstOrDefault(v => v.CurrentState.db_ID == vm.CurrentState.db_ID);
                    vm.CurrentState.Name = vm.FieldValue1;
                    // The dialog offers no fault or input type, so such a state keeps its own.
                    if (vm.TypesList.Contains(vm.FieldValue2))
                        vm.CurrentState.Type = Utility.StringToStateType(vm.FieldValue2);
                    vm.CurrentState.RemoveEvents = vm.RemoveEvents;
                    vm.CurrentState.Comments = vm.Comments;

                    // Notify views of State Machine change
                    if (oldName != name)
                    {
                        // force the tree to update its view
                        int index = States.IndexOf(state);
                        // An index of -1 means no node carries this db_ID. The model state has
                        // already been renamed in that case.
                        if (index != -1)
                        {
                            States.RemoveAt(index);
                            States.Insert(index, state);
                        }

                        PostMediatorMessage(DCSMediatorMessageDefs.UPDATE_VIEW, null);
                        
                        // update all referenced transitions
                        UpdateReferencedTransitions(vm.CurrentState, oldName);
                    }

                    PostMediatorMessage(DCSMediatorMessageDefs.UPDATE_VIEW, null);
                }
            }
            else
            {
                // Remembers the state being edited so that the warning's OK can reopen the dialog
                // in the same mode. The value is null when the dialog was creating a state.
                _stateInWarning = vm == null ? null : vm.CurrentState;
                ShowWarningMessage(name);
            }
        }

        /// <summary>
        /// Accepts a name that matches the edited state's current name when case is ignored, or
        /// that no node's StateName equals exactly. For example, editing Idle and typing IDLE
        /// passes. Typing Run while a state Run exists fails. Creating run beside Run passes,
        /// because that check is case sensitive.
        /// </summary>
        private bool IsStateNameValid(string name, AS_State current)
        {
            // check for existing state name
            if (current != null)
                return current.Name.ToUpper() == name.ToUpper() ? true : States.All(st => st.StateName != name);
            else
                return States.All(st => st.StateName != name);
        }

        /// <summary>
        /// Shows a modal warning with the clashing name placed into the localized text. Its Closed
        /// handler decides whether to retry.
        /// </summary>
        private void ShowWarningMessage(string name)
        {
            string title = StringsHelper.LoadLocalizedString("DCS_Warning", CurrentCulture);
            string text = string.Format(StringsHelper.LoadLocalizedString("DCS_Msg_NameInUse", CurrentCulture), name);
            
            DCSMessageBox dlg = new DCSMessageBox();
            DCSMessageBoxViewModel vm = (DCSMessageBoxViewModel)dlg.DataContext;
            if (vm != null)
            {
                vm.Caption = title;
                vm.Text = text;
                vm.Visible = true;
            }
            dlg.Closed += WarningDialog_Closed;
            dlg.ShowDialog();
        }

        /// <summary>
        /// OK reopens the state dialog in the mode of the one that failed: editing the same state,
        /// or adding a new one, losing the values typed before.
        /// </summary>
        private void WarningDialog_Closed(object sender, EventArgs e)
        {
            DCSMessageBox dlg = sender as DCSMessageBox;
            if (dlg == null)
                return;

            dlg.Closed -= this.WarningDialog_Closed;
            if (dlg.DialogResult == false || !dlg.DialogResult.HasValue)
                return;

            // Opens a create dialog when no state was being edited, and otherwise an edit dialog
            // for that state.
            ShowStateDialog(_stateInWarning == null, _stateInWarning);
        }

        /// <summary>
        /// Walks every transition stage of every state and retargets transitions whose destination
        /// name equals oldName to the renamed state; names that differ only in case are other
        /// states.
        /// </summary>
        private void UpdateReferencedTransitions(AS_State state, string oldName)
        {
            // A null state leaves every transition untouched.
            if(state == null)
                return;

            foreach (StateViewModel stateVM in States)
            {
                // Only stages that have nodes in the tree are walked, so a state whose node has no
                // children is skipped.
                if (stateVM.CurrentState == null || stateVM.Children.Count == 0)
                    continue;

                foreach (SmTreeViewModelBase item in stateVM.Children)
                {
                    StageViewModel stageVM = item as StageViewModel;
                    if (stageVM != null && stageVM.CurrentStage != null)
                    {
                        if (stageVM.CurrentStage.Type == DCS_StageType.TRANSITIONSTAGE)
                        {
                            AS_TransitionStage transStage = stageVM.CurrentStage as AS_TransitionStage;
                            if (transStage == null)
                                continue;

                            foreach (AS_Transition transition in transStage.TransitionList)
                            {
                                // For example, renaming Wait to Hold retargets every transition
                                // whose destinationName is exactly Wait. Each one gets both the
                                // new state object and its new name.
                                if (transition.destinationName == oldName)
                                {
                                    transition.destinationState = state;
                                    transition.destinationName = state.Name;

                                    TransitionViewModel transVM = null;
                                    // If no node matches, transVM ends as the last transition node
                                    // seen (or null), so that node is the one re-inserted.
                                    foreach (SmTreeViewModelBase childVM in stageVM.Children)
                                    {
                                        transVM = childVM as TransitionViewModel;
                                        if (transVM != null && transVM.CurrentTransition == transition)
                                            break;
                                    }

                                    // Reinserting the node at the same index makes the tree show
                                    // the new destination name.
                                    if (transVM != null)
                                    {
                                        int index = stageVM.Children.IndexOf(transVM);
                                        if (index != -1)
                                        {
                                            // force the tree to update its view
                                            stageVM.Children.RemoveAt(index);
                                            stageVM.Children.Insert(index, transVM);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switching to the configuration view needs no selection.
        /// </summary>
        private bool CanGoToConfig()
        {
            return true;
        }

        private void OnGoToConfig()
        {
            // Asks for a switch to the view named by this string. This class does not handle
            // VIEW_CHANGED_REQ itself.
            PostMediatorMessage(DCSMediatorMessageDefs.VIEW_CHANGED_REQ, "ConfigurationViewState");
        }

        /// <summary>
        /// Enabled only while a transition stage is selected. Every return path also writes
        /// IsTransition, so the view can follow the same answer.
        /// </summary>
        private bool CanAddTransition()
        {
            if (SelectedItem == null)
            {
                IsTransition = false;
                return false;
            }

            if (SelectedItem is StageViewModel)
            {
                StageViewModel vm = SelectedItem as StageViewModel;
                if (vm.CurrentStage != null)
                {
                    if(vm.CurrentStage.Type == DCS_StageType.TRANSITIONSTAGE)
                    {
                        IsTransition = true;
                        return true;
                    }
                }
            }

            IsTransition = false;
            return false;
        }

        /// <summary>
        /// Fault and input states get a dialog without a destination picker, which leads to a
        /// transition with no destination. Other states may pick one. The stage node's parent must
        /// be a StateViewModel, or nothing opens.
        /// </summary>
        private void OnAddTransition()
        {
            if (SelectedItem is StageViewModel)
            {
                StateViewModel stateVM = SelectedItem.Parent as StateViewModel;
                if (stateVM != null)
                {
                    AS_State TheState = stateVM.CurrentState;
                    if (TheState != null)
                    {
                        if (TheState.Type == DCS_StateType.ASFAULT || TheState.Type == DCS_StateType.ASINPUT)
                            ShowTransitionDialog(true, null, false);
                        else
                            ShowTransitionDialog(true, null, true);                        
                    }
                }
            }
        }

        /// <summary>
        /// Shared by create and edit. The destination list is None followed by each state's name in
        /// tree order. A new transition starts on None. An edited one starts on its current
        /// destination, or on None when it has none.
        /// </summary>
        private void ShowTransitionDialog(bool isCreate, AS_Transition tran, bool hasDestination)
        {
            string title = StringsHelper.LoadLocalizedString("DCS_AddTransition", CurrentCulture);
            string field1 = StringsHelper.LoadLocalizedString("DCS_DestinationState", CurrentCulture);

            DCSTransitionDialog dlg = new DCSTransitionDialog(isCreate);
            DCSTransitionViewModel vm = (DCSTransitionViewModel)dlg.DataContext;
            if (vm != null)
            {
                vm.Caption = title;
                vm.FieldKey1 = field1;
                vm.HasDestination = hasDestination;

                // load states to be used as destinations
                vm.StatesList.Clear();
                vm.StatesList.Add("None");
                foreach (StateViewModel state in States)
                    vm.StatesList.Add(state.CurrentState.Name);

                if (!isCreate && tran != null)
                {
                    vm.FieldValue1 = string.IsNullOrEmpty(tran.destinationName) ? "None" : tran.destinationName;
                    vm.Comments = tran.Comments;
                    vm.CurrentTransition = tran;
                }
                else
                {
                    if(vm.StatesList.Count > 0)
                        vm.FieldValue1 = vm.StatesList[0];
                }
            }
            dlg.Closed += TransitionDialog_Closed;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Applies the transition dialog's result. A create goes to one of the AddTransition
        /// overloads according to HasDestination. An edit always updates the comments, and updates
        /// the destination only when the chosen name differs from the stored one.
        /// </summary>
        private void TransitionDialog_Closed(object sender, EventArgs e)
        {
            DCSTransitionDialog dlg = sender as DCSTransitionDialog;
            if (dlg == null)
                return;

            dlg.Closed -= this.TransitionDialog_Closed;
            if (dlg.DialogResult == false || !dlg.DialogResult.HasValue)
                return;

            string destName = string.Empty;
            DCSTransitionViewModel vm = (DCSTransitionViewModel)dlg.DataContext;
            if (vm != null)
            {
                destName = vm.FieldValue1;
                if (vm.IsCreate)
                {
                    if (vm.HasDestination)
                        AddTransition(destName, vm.Comments);
                    else
                        AddTransition(vm.Comments);
                }
                else
                {
                    vm.CurrentTransition.Comments = vm.Comments;
                    if (vm.CurrentTransition.destinationName != destName)
                    {
                        // Name match here is exact, as in the rename matching; an unmatched name
                        // clears the destination.
                        StateViewModel vmState = States.FirstOrDefault(v => v.CurrentState.Name == destName);
                        if (vmState != null)
                        {
                            vm.CurrentTransition.destinationState = vmState.CurrentState;
                            vm.CurrentTransition.destinationName = destName;
                        }
                        else
                        {
                            vm.CurrentTransition.destinationState = null;
                            vm.CurrentTransition.destinationName = string.Empty;
                        }

                        // The edited transition is the selected node. Reinserting it at its own
                        // index under its stage refreshes its label in the tree.
                        TransitionViewModel item = SelectedItem as TransitionViewModel;
                        StageViewModel stageVM = item == null ? null : item.Parent as StageViewModel;
                        if (stageVM != null && item != null)
                        {
                            int index = stageVM.Children.IndexOf(item);
                            if (index != -1)
                            {
                                stageVM.Children.RemoveAt(index);
                                stageVM.Children.Insert(index, item);
                            }
                        }
                    }

                    // Posted for every confirmed edit, even when only the comments changed.
                    PostMediatorMessage(DCSMediatorMessageDefs.UPDATE_VIEW, null);
                }
            }
        }

        /// <summary>
        /// Enabled for any stage not of transition type, meaning entry and exit stages, and for a
        /// transition's Actions group. Every return path writes IsAction.
        /// </summary>
        private bool CanAddAction()
        {
            if (SelectedItem == null)
            {
                IsAction = false;
                return false;
            }

            if (SelectedItem is StageViewModel)
            {
                StageViewModel vm = SelectedItem as StageViewModel;
                if (vm.CurrentStage != null)
                {
                    if (vm.CurrentStage.Type != DCS_StageType.TRANSITIONSTAGE)
                    {
                        IsAction = true;
                        return true;
                    }
                }

                IsAction = false;
                return false;
            }

            if (SelectedItem is ActionsViewModel)
            {
                IsAction = true;
                return true;
            }
            
            IsAction = false;
            return false;
        }

        /// <summary>
        /// Opens the action dialog in create mode without a target node. AddAction later places an
        /// action according to the selection current when ADD_STM_ACTION_REQ arrives.
        /// </summary>
        private void OnAddAction()
        {
            ShowActionDialog(true, null);
        }

        /// <summary>
        /// Enabled for a Triggers group, or for an event trigger whose event has fields in the
        /// snapshot, because conditions are added under such a trigger. Every return path writes
        /// IsTrigger.
        /// </summary>
        private bool CanAddTrigger()
        {
            if (SelectedItem == null)
            {
                IsTrigger = false;
                return false;
            }

            if (SelectedItem is TriggersViewModel)
            {
                IsTrigger = true;
                return true;
            }
            if (SelectedItem is TriggerViewModel)
            {
                TriggerViewModel trigVM = SelectedItem as TriggerViewModel;
                if (trigVM.CurrentTrigger is AS_EventTrigger)
                {
                    AS_EventTrigger eventTrig = trigVM.CurrentTrigger as AS_EventTrigger;
                    if (HasEventField(eventTrig.EventName))
                    {
                        IsTrigger = true;
                        return true;
                    }
                }
            }
           
            IsTrigger = false;
            return false;
        }

        /// <summary>
        /// A selected event trigger becomes the parent for a new condition. With a Triggers group
        /// selected, the parent stays null and the dialog adds a top-level trigger.
        /// </summary>
        private void OnAddTrigger()
        {
            AS_Trigger parent = null;
            if (SelectedItem is TriggerViewModel)
            {
                TriggerViewModel vmTrigger = SelectedItem as TriggerViewModel;
                if (vmTrigger.CurrentTrigger is AS_EventTrigger)
                    parent = vmTrigger.CurrentTrigger;
            }
            ShowTriggerDialog(true, null, parent);
        }

        /// <summary>
        /// Creates a state with its three stages in the fixed order entry, exit, transition, then
        /// adds it to the model and to the tree. Stage nodes are built directly because the new
        /// stages are empty. Returns false and changes nothing if the name, the type or the machine
        /// is missing.
        /// </summary>
        private bool AddState(string name, string type, bool removeEvents, string comments)
        {
            if (string.IsNullOrEmpty(name) ||
                string.IsNullOrEmpty(type) ||
                CurrentStateMachine == null)
            {
                return false;
            }

            AS_State state = new AS_State(name, Utility.StringToStateType(type))
                                 {
                                     RemoveEvents = removeEvents, 
                                     Comments = comments
                                 };
            
            // add entry, exit and transition stages
            state.StageList.Add(new AS_EntryStage());
            state.StageList.Add(new AS_ExitStage());
            state.StageList.Add(new AS_TransitionStage());

            // add to std model
            CurrentStateMachine.StateList.Add(state);

            // add to viewmodel
            StateViewModel vmState = new StateViewModel(state);
            vmState.IsExpanded = true;
            States.Add(vmState);

            // add children to viewmodel
            foreach (AS_Stage stage in state.StageList)
            {
                StageViewModel vmStage = new StageViewModel(stage, vmState);
                vmState.Children.Add(vmStage);
            }

            PostMediatorMessage(DCSMediatorMessageDefs.UPDATE_VIEW, null);

            return true;
        }

        /// <summary>
        /// Adds a transition to the selected transition stage. The destination is looked up by
        /// exact name. None, or any name with no matching state, gives a transition with an empty
        /// destination name and a null state.
        /// </summary>
        private void AddTransition(string destName, string comments)
        {
            if (SelectedItem == null)
                return;

            if (SelectedItem is StageViewModel)
            {
                StageViewModel vmStage = SelectedItem as StageViewModel;
                AS_Stage stage = vmStage.CurrentStage;
                if (stage is AS_TransitionStage)
                {
                    AS_Transition trans = null;
                    TransitionViewModel vmTrans = null;
                    AS_TransitionStage transStage = stage as AS_TransitionStage;

                    // find state from name
                    StateViewModel vmState = States.FirstOrDefault(s => s.CurrentState.Name == destName);
                    
                    if (vmState == null || vmState.CurrentState == null)
                    {
                        trans = new AS_Transition(string.Empty, 
                                                  new List<AS_Trigger>(), 
                                                  new List<AS_Data>())
                                                      { destinationState = null, Comments = comments };
                    }
                    else
                    {
                        trans = new AS_Transition(vmState.CurrentState, new List<AS_Trigger>(), new List<AS_Data>()) { Comments = comments };
                    }

                    transStage.TransitionList.Add(trans);
                    vmTrans = new TransitionViewModel(trans, vmStage, 0);
                    vmStage.Children.Add(vmTrans);
                    // Gives the new node its Triggers and Actions groups right away, so triggers
                    // and actions can be added under it.
                    AddTransitionChildren(vmTrans);
                    SelectedItem.IsExpanded = true;

                    PostMediatorMessage(DCSMediatorMessageDefs.UPDATE_VIEW, null);
                }
            }
        }

        /// <summary>
        /// Variant without a destination, used for fault and input states; it has the same
        /// selection rules as the overload above.
        /// </summary>
        private void AddTransition(string comments)
        {
            if (SelectedItem == null)
                return;

            if (SelectedItem is StageViewModel)
            {
                StageViewModel vmStage = SelectedItem as StageViewModel;
                AS_Stage stage = vmStage.CurrentStage;
                if (stage is AS_TransitionStage)
                {
                    AS_TransitionStage transStage = stage as AS_TransitionStage;
                    AS_Transition trans = new AS_Transition(string.Empty, 
                                                            new List<AS_Trigger>(), 
                                                            new List<AS_Data>()) 
                                                                { Comments = comments };
                    transStage.TransitionList.Add(trans);

                    TransitionViewModel vmTrans = new TransitionViewModel(trans, vmStage, 0);
                    vmStage.Children.Add(vmTrans);
                    AddTransitionChildren(vmTrans);
                    SelectedItem.IsExpanded = true;

                    PostMediatorMessage(DCSMediatorMessageDefs.UPDATE_VIEW, null);
                }
            }
        }

        /// <summary>
        /// Places an action according to the selected node. A stage node adds it to an entry or
        /// exit stage's ActionList, and an Actions group adds it to its transition's actionList.
        /// The model is updated first, then a node is added under the same parent. Any other
        /// selection ignores the action.
        /// </summary>
        private void AddAction(AS_Data action)
        {
            if (SelectedItem == null || action == null)
                return;

            if (SelectedItem is StageViewModel)
            {
                StageViewModel vmStage = SelectedItem as StageViewModel;
                AS_Stage stage = vmStage.CurrentStage;
                
                //  Entry Stage
                if (stage is AS_EntryStage)
                {
                    AS_EntryStage entryStage = stage as AS_EntryStage;
                    entryStage.ActionList.Add(action);

                    ActionViewModel vmAction = new ActionViewModel(action, vmStage);
                    vmStage.Children.Add(vmAction);
                    SelectedItem.IsExpanded = true;
                }
                // Exit stage
                else if (stage is AS_ExitStage)
                {
                    AS_ExitStage exitStage = stage as AS_ExitStage;
                    exitStage.ActionList.Add(action);

                    ActionViewModel vmAction = new ActionViewModel(action, vmStage);
                    vmStage.Children.Add(vmAction);
                    SelectedItem.IsExpanded = true;
                }

                // Posted for any selected stage, including a transition stage that took nothing.
                PostMediatorMessage(DCSMediatorMessageDefs.UPDATE_VIEW, null);
            }
            else if (SelectedItem is ActionsViewModel)
            {
                ActionsViewModel vmActions = SelectedItem as ActionsViewModel;
                AS_Transition trans = vmActions.CurrentTransition;
                if (trans != null)
                {
                    trans.actionList.Add(action);

                    ActionViewModel vmAction = new ActionViewModel(action, vmActions);
                    vmActions.Children.Add(vmAction);
                    SelectedItem.IsExpanded = true;

                    PostMediatorMessage(DCSMediatorMessageDefs.UPDATE_VIEW, null);
                }
            }
        }

        /// <summary>
        /// A Triggers group adds the trigger to its transition's triggerList. A selected trigger
        /// node accepts only data triggers, which become conditions in the event trigger's DataList
        /// and child nodes of the selected node. Other trigger types offered to a trigger node are
        /// ignored.
        /// </summary>
        private void AddTrigger(AS_Trigger trigger)
        {
            if (SelectedItem == null || trigger == null)
                return;

            if (SelectedItem is TriggersViewModel)
            {
                TriggersViewModel vmTriggers = SelectedItem as TriggersViewModel;
                AS_Transition trans = vmTriggers.CurrentTransition;
                if (trans != null)
                {
                    trans.triggerList.Add(trigger);

                    TriggerViewModel vmTrigger = new TriggerViewModel(trigger, vmTriggers);
                    vmTriggers.Children.Add(vmTrigger);
                    SelectedItem.IsExpanded = true;

                    PostMediatorMessage(DCSMediatorMessageDefs.UPDATE_VIEW, null);
                }

            }
            else if (SelectedItem is TriggerViewModel)
            {
                // add condition to event trigger
                TriggerViewModel vmTrigger = SelectedItem as TriggerViewModel;
                AS_EventTrigger eventTrig = vmTrigger.CurrentTrigger as AS_EventTrigger;

                if (trigger is AS_DataTrigger)
                {
                    AS_DataTrigger dataTrig = trigger as AS_DataTrigger;
                    if (eventTrig != null)
                        eventTrig.DataList.Add(dataTrig);

                    // add to model tree
                    TriggerViewModel vmCondition = new TriggerViewModel(trigger, vmTrigger);
                    vmTrigger.Children.Add(vmCondition);

                    SelectedItem.IsExpanded = true;
                    PostMediatorMessage(DCSMediatorMessageDefs.UPDATE_VIEW, null);
                }
            }
        }

        /// <summary>
        /// Asks for confirmation in a modal box; nothing is removed until
        /// DeleteConfirmationDialog_Closed sees OK. The node selected at that moment is the one
        /// removed.
        /// </summary>
        private void DeleteSelectedItem()
        {
            if (SelectedItem == null)
                return;

            string title = StringsHelper.LoadLocalizedString("DCS_DeleteConfirmation", CurrentCulture);
            string text = StringsHelper.LoadLocalizedString("DCS_Msg_SM_DeleteConfirmation", CurrentCulture);

            DCSMessageBox dlg = new DCSMessageBox();
            DCSMessageBoxViewModel vm = (DCSMessageBoxViewModel)dlg.DataContext;
            if (vm != null)
            {
                vm.Caption = title;
                vm.Text = text;
            }
            dlg.Closed += DeleteConfirmationDialog_Closed;
            dlg.ShowDialog();
        }

        private void DeleteConfirmationDialog_Closed(object sender, EventArgs e)
        {
            DCSMessageBox dlg = sender as DCSMessageBox;
            if (dlg == null)
                return;

            dlg.Closed -= this.DeleteConfirmationDialog_Closed;
            if (dlg.DialogResult == false || !dlg.DialogResult.HasValue)
                return;

            RemoveItem();
        }

        /// <summary>
        /// Dispatches the removal by node type. The selection is always cleared afterwards, even
        /// when nothing was removed, while UPDATE_VIEW is posted only after a real removal.
        /// </summary>
        private void RemoveItem()
        {
            if (SelectedItem == null)
                return;

            bool removed = false;

            // remove items
            if (SelectedItem is StateViewModel)
            {
                StateViewModel state = SelectedItem as StateViewModel;
                removed = RemoveState(state);
            }
            else if (SelectedItem is TransitionViewModel)
            {
                TransitionViewModel trans = SelectedItem as TransitionViewModel;
                removed = RemoveTransition(trans);
            }
            else if (SelectedItem is ActionViewModel)
            {
                ActionViewModel action = SelectedItem as ActionViewModel;
                removed = RemoveAction(action);
            }
            else if (SelectedItem is TriggerViewModel)
            {
                TriggerViewModel trigger = SelectedItem as TriggerViewModel;
                removed = RemoveTrigger(trigger);
            }
            else if (SelectedItem is StageViewModel)
            {
                StageViewModel stage = SelectedItem as StageViewModel;
                removed = RemoveStage(stage);
            }
            else if (SelectedItem is TriggersViewModel)
            {
                TriggersViewModel triggers = SelectedItem as TriggersViewModel;
                removed = RemoveTriggers(triggers);
            }
            else if (SelectedItem is ActionsViewModel)
            {
                ActionsViewModel actions = SelectedItem as ActionsViewModel;
                removed = RemoveActions(actions);
            }

            SetSelectedItem(null);
            if (removed)
                PostMediatorMessage(DCSMediatorMessageDefs.UPDATE_VIEW, null);
        }

        /// <summary>
        /// Empties the state's stages and child nodes first. It then removes the state from the
        /// model by db_ID and its node from States. Returns false when that db_ID is not found in
        /// the machine.
        /// </summary>
        private bool RemoveState(StateViewModel item)
        {
            if (item == null || item.CurrentState == null || CurrentStateMachine == null)
                return false;

            // first clear AS_State's stages
            item.CurrentState.StageList.Clear();

            // then clear child viewmodel
            item.Children.Clear();

            // finally remove AS_State from state machine model
            AS_State state = item.CurrentState;
            if (state != null)
            {
                int index = CurrentStateMachine.StateList.FindIndex(a => a.db_ID == state.db_ID);
                if (index != -1)
                {
                    CurrentStateMachine.StateList.RemoveAt(index);
                    States.Remove(item);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A stage itself is never removed. Deleting it empties its actions or transitions and
        /// leaves the empty stage and its node in place.
        /// </summary>
        private bool RemoveStage(StageViewModel item)
        {
            // MUST DELETE ALL DEPENDANT ITEMS
            if (item == null || item.CurrentStage == null || CurrentStateMachine == null)
                return false;

            //Delete items from model and std model based on stage type.
            AS_Stage stage = item.CurrentStage;

            switch (stage.Type)
            {
                case DCS_StageType.ENTRYSTAGE:
                case DCS_StageType.EXITSTAGE:
                    return RemoveActionSatge(item);
        
                case DCS_StageType.TRANSITIONSTAGE:
                    return RemoveTransitionSatge(item);
                    
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Entry and exit stages are handled as AS_ActionStage, which supplies the ActionList both
        /// use. A stage of any other class returns false.
        /// </summary>
        private bool RemoveActionSatge(StageViewModel item)
        {
            if (item == null || item.CurrentStage == null)
                return false;

            AS_ActionStage actionStage = item.CurrentStage as AS_ActionStage;
            if (actionStage != null)
            {
                actionStage.ActionList.Clear();
                item.Children.Clear();
                return true;
            }
            return false;
        }

        private bool RemoveTransitionSatge(StageViewModel item)
        {
            if (item == null || item.CurrentStage == null)
                return false;

            AS_TransitionStage transitionStage = item.CurrentStage as AS_TransitionStage;
            if (transitionStage != null)
            {
                transitionStage.TransitionList.Clear();
                item.Children.Clear();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Empties the transition's triggers and the group's child nodes. The Triggers group node
        /// itself stays in the tree.
        /// </summary>
        private bool RemoveTriggers(TriggersViewModel item)
        {
            if (item == null || item.CurrentTransition == null)
                return false;

            // remove transition's triggerList
            item.CurrentTransition.triggerList.Clear();

            // remove all children
            item.Children.Clear();
            return true;
        }

        /// <summary>
        /// Empties the transition's actions and the group's child nodes. The Actions group node
        /// itself stays in the tree.
        /// </summary>
        private bool RemoveActions(ActionsViewModel item)
        {
            if (item == null || item.CurrentTransition == null)
                return false;

            // remove transition's actionList
            item.CurrentTransition.actionList.Clear();

            // then clear child viewmodel
            item.Children.Clear();
            return true;
        }

        /// <summary>
        /// Clears the transition's actions and triggers. It then removes the transition from its
        /// parent stage's TransitionList by db_ID, and its node from the stage node.
        /// </summary>
        private bool RemoveTransition(TransitionViewModel item)
        {
            if (item == null || item.CurrentTransition == null)
                return false;

            // first clear transition action list
            item.CurrentTransition.actionList.Clear();

            // second clear transition trigger list
            item.CurrentTransition.triggerList.Clear();

            // then clear child viewmodel
            item.Children.Clear();

            // finally remove transition from stage list
            StageViewModel vmStage = item.Parent as StageViewModel;
            if (vmStage != null)
            {
                AS_TransitionStage stage = vmStage.CurrentStage as AS_TransitionStage;
                if (stage != null)
                {
                    AS_Transition trans = item.CurrentTransition;
                    if (trans != null)
                    {
                        int index = stage.TransitionList.FindIndex(a => a.db_ID == trans.db_ID);
                        if (index != -1)
                        {
                            stage.TransitionList.RemoveAt(index);
                            vmStage.Children.Remove(item);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// An action node sits either under an entry or exit stage, or under a transition's Actions
        /// group. The owning list is found through the parent chain, and the action is removed from
        /// it by db_ID.
        /// </summary>
        private bool RemoveAction(ActionViewModel item)
        {
            if (item == null || item.CurrentAction == null)
                return false;

            if (item.Parent is StageViewModel)
            {
                StageViewModel vmStage = item.Parent as StageViewModel;
                AS_Stage stage = vmStage.CurrentStage;
                if (stage is AS_ActionStage)
                {
                     AS_ActionStage actionStage = stage as AS_ActionStage;
                     AS_Data action = item.CurrentAction;
                     if (action != null)
                     {
                         int index = actionStage.ActionList.FindIndex(a => a.db_ID == action.db_ID);
                         if (index != -1)
                         {
                             actionStage.ActionList.RemoveAt(index);
                             vmStage.Children.Remove(item);
                             return true;
                         }
                     }
                }
            }
            else if (item.Parent is ActionsViewModel)
            {
                ActionsViewModel vmActions = item.Parent as ActionsViewModel;
                TransitionViewModel vmTrans = vmActions.Parent as TransitionViewModel;
                if (vmTrans != null)
                {
                    AS_Transition trans = vmTrans.CurrentTransition;
                    if (trans != null)
                    {
                        AS_Data action = item.CurrentAction;
                        if (action != null)
                        {
                            int index = trans.actionList.FindIndex(a => a.db_ID == action.db_ID);
                            if (index != -1)
                            {
                                trans.actionList.RemoveAt(index);
                                vmActions.Children.Remove(item);
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A trigger node is either top level, under a Triggers group, or a condition under an
        /// event trigger. The parent's type decides which list it is removed from, matched by
        /// db_ID.
        /// </summary>
        private bool RemoveTrigger(TriggerViewModel item)
        {
            if (item == null || item.CurrentTrigger == null)
                return false;

            // remove from top-level triggers list
            TriggersViewModel vmParent = item.Parent as TriggersViewModel;
            if (vmParent != null)
            {
                TransitionViewModel vmTrans = vmParent.Parent as TransitionViewModel;
                if (vmTrans != null)
                {
                    AS_Transition trans = vmTrans.CurrentTransition;
                    if (trans != null)
                    {
                        AS_Trigger trigger = item.CurrentTrigger;
                        if (trigger != null)
                        {
                            int index = trans.triggerList.FindIndex(a => a.db_ID == trigger.db_ID);
                            if (index != -1)
                            {
                                trans.triggerList.RemoveAt(index);
                                vmParent.Children.Remove(item);
                                return true;
                            }
                        }
                    }
                }
            }

            // remove from event trigger's child OR-Trigger list
            if (item.Parent is TriggerViewModel)
            {
                TriggerViewModel vmParentTrigger = item.Parent as TriggerViewModel;
                if (vmParentTrigger.CurrentTrigger != null)
                {
                    AS_EventTrigger eventTrig = vmParentTrigger.CurrentTrigger as AS_EventTrigger;
                    if (eventTrig != null)
                    {
                        int index = eventTrig.DataList.FindIndex(a => a.db_ID == item.CurrentTrigger.db_ID);
                        if (index != -1)
                        {
                            eventTrig.DataList.RemoveAt(index);
                            vmParentTrigger.Children.Remove(item);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Stages and the Triggers and Actions group nodes have no edit dialog, so selecting one
        /// opens nothing.
        /// </summary>
        private void EditSelectedItem()
        {
            if (SelectedItem == null)
                return;

            if (SelectedItem is ActionViewModel)
            {
                ActionViewModel vmAction = SelectedItem as ActionViewModel; 
                ShowActionDialog(false, vmAction);
            }
            else if (SelectedItem is TriggerViewModel)
            {
                TriggerViewModel vmTrigger = SelectedItem as TriggerViewModel;
                AS_Trigger parent = null;
                TriggerViewModel vmParent = vmTrigger.Parent as TriggerViewModel;
                if (vmParent != null)
                    parent = vmParent.CurrentTrigger;

                ShowTriggerDialog(false, vmTrigger.CurrentTrigger, parent);
            }
            else if (SelectedItem is StateViewModel)
            {
                StateViewModel vmState = SelectedItem as StateViewModel;
                ShowStateDialog(false, vmState.CurrentState);
            }
            else if (SelectedItem is TransitionViewModel)
            {
                TransitionViewModel vmTrans = SelectedItem as TransitionViewModel;
                // Climbs the parent chain to the root node, which for a transition is its owning
                // state. It then applies the same destination rule as OnAddTransition.
                var parent = SelectedItem.Parent;
                while (true)
                {
                    if (parent.Parent != null)
                        parent = parent.Parent;
                    else
                        break;
                }

                bool hasDestination = false;
                if (parent is StateViewModel)
                {
                    StateViewModel vmState = parent as StateViewModel;
                    hasDestination = !((vmState.CurrentState.Type == DCS_StateType.ASFAULT) ||
                                       (vmState.CurrentState.Type == DCS_StateType.ASINPUT));
                }

                ShowTransitionDialog(false, vmTrans.CurrentTransition, hasDestination);
            }
        }

        /// <summary>
        /// Initializes the action dialog with the snapshot stored on CurrentProject and the
        /// configuration items read from the project file, so a project must be selected first. For
        /// an edit, the dialog also receives the action and its tree node.
        /// </summary>
        private void ShowActionDialog(bool isCreate, ActionViewModel vmAction)
        {
            DCSActionDialog dlg = new DCSActionDialog();
            DCSActionViewModel vm = (DCSActionViewModel)dlg.DataContext;
            if (vm != null)
            {
                vm.IsCreate = isCreate;
                vm.Initialize(CurrentProject.SystemSnapshot, ConfigItems);
                if (!isCreate && vmAction != null)
                {
                    vm.LoadAction(vmAction.CurrentAction);
                    vm.CurrentTreeItem = vmAction;
                }
            }
            dlg.Closed += ActionDialog_Closed;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Only unhooks itself; no result is read here.
        /// </summary>
        private void ActionDialog_Closed(object sender, EventArgs e)
        {
            DCSActionDialog dlg = sender as DCSActionDialog;
            if (dlg == null)
                return;

            dlg.Closed -= this.ActionDialog_Closed;
        }

        /// <summary>
        /// Sets up the trigger dialog the same way as the action dialog. ParentTrigger is set only
        /// when the parent is an event trigger, so a top-level trigger gets null.
        /// </summary>
        private void ShowTriggerDialog(bool isCreate, AS_Trigger trigger, AS_Trigger parent)
        {
            DCSTriggerDialog dlg = new DCSTriggerDialog();
            DCSTriggerViewModel vm = (DCSTriggerViewModel)dlg.DataContext;
            if (vm != null)
            {
                vm.IsCreate = isCreate;
                vm.ParentTrigger = parent as AS_EventTrigger;
                vm.Initialize(CurrentProject.SystemSnapshot, ConfigItems);
                if (!isCreate)
                    vm.LoadTrigger(trigger);
            }
            dlg.Closed += TriggerDialog_Closed;
            dlg.ShowDialog();
        }

        private void TriggerDialog_Closed(object sender, EventArgs e)
        {
            DCSTriggerDialog dlg = sender as DCSTriggerDialog;
            if (dlg == null)
                return;

            dlg.Closed -= this.TriggerDialog_Closed;
        }

        /// <summary>
        /// For callers outside this class that have changed a node: it selects that node and asks
        /// the views to refresh.
        /// </summary>
        public void SetStateMachineModified(SmTreeViewModelBase item)
        {
            SetSelectedItem(item);
            PostMediatorMessage(DCSMediatorMessageDefs.UPDATE_VIEW, null);
        }

        #endregion // CanCanExecute/Execute methods

        #region Public properties

        /// <summary>
        /// Setting the machine also raises StateMachineName, which is computed from it.
        /// </summary>
        public AS_StateMachine CurrentStateMachine
        {
            get { return _currentStateMachine; }
            set
            {
                _currentStateMachine = value;
                OnPropertyChanged("CurrentStateMachine");
                OnPropertyChanged("StateMachineName");
            }
        }

        /// <summary>
        /// Returns an empty string while no machine is loaded.
        /// </summary>
        public string StateMachineName
        {
            get 
            {
                if (_currentStateMachine != null)
                    return _currentStateMachine.Name;
                else
                    return string.Empty;
            }
        }

	    /// <summary>
	    /// Replacing the collection raises States. Changes made inside it notify through the
	    /// ObservableCollection.
	    /// </summary>
	    public ObservableCollection<StateViewModel> States
		{
            get
            {
                return _states;
            }
            set
            {
                _states = value;
                OnPropertyChanged("States");
            }
		}
        public bool AddNewStateMachine { get; set; }

        public List<string> StageTypes { get; set; }

        /// <summary>
        /// A plain property with no change notice. SetSelectedItem adds the ShowDetails notice and
        /// the selection message.
        /// </summary>
        public SmTreeViewModelBase SelectedItem { get; set; }

	    /// <summary>
	    /// Written by CanAddTransition whenever that check runs, not by the view.
	    /// </summary>
	    public bool IsTransition
	    {
	        get { return _isTransition; }
            set 
            { 
                _isTransition = value;
                OnPropertyChanged("IsTransition");
            }
	    }

        /// <summary>
        /// Written by CanAddAction whenever that check runs.
        /// </summary>
        public bool IsAction
        {
            get { return _isAction; }
            set
            {
                _isAction = value;
                OnPropertyChanged("IsAction");
            }
        }

        /// <summary>
        /// Written by CanAddTrigger whenever that check runs.
        /// </summary>
        public bool IsTrigger
        {
            get { return _isTrigger; }
            set
            {
                _isTrigger = value;
                OnPropertyChanged("IsTrigger");
            }
        }

        /// <summary>
        /// Computed on every read, so anything that changes SelectedItem must raise ShowDetails.
        /// </summary>
        public bool ShowDetails
		{
            get { return GetShowDetails(); }
		}

	    public DcsProject CurrentProject { get; set; }

	    /// <summary>
	    /// Replaced from the project file on each project selection, when that file yields a
	    /// project.
	    /// </summary>
	    public AsCfgItemCollection ConfigItems { get; set; }

	    /// <summary>
	    /// HasEventField reads this snapshot. The action and trigger dialogs are given
	    /// CurrentProject.SystemSnapshot instead.
	    /// </summary>
	    public AsSystemSnapshot SystemSnapshot { get; set; }

        public CultureInfo CurrentCulture { get; set; }

        // localized strings
        public string AddStateTitle { get; set; }
        public string AddTransitionTitle { get; set; }
        public string AddActionTitle { get; set; }
        public string AddTriggerTitle { get; set; }

        /// <summary>
        /// Caption for the configuration command, set with the other captions in LoadStrings.
        /// </summary>
        public string Configuration { get; set; }
        #endregion // Public properties

        #region Commands

        /// <summary>
        /// All five commands are created once, in the constructor.
        /// </summary>
        public RelayCommand GoToConfigCommand { get; set; }
        public RelayCommand AddStateCommand { get; set; }
        public RelayCommand AddTransitionCommand { get; set; }
        public RelayCommand AddActionCommand { get; set; }
        public RelayCommand AddTriggerCommand { get; set; }
        
        #endregion // Commands
    }
}
