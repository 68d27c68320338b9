/*
 * Backs a panel that shows the details of whichever node is selected in a state-machine tree and
 * offers delete, edit, disable, copy and paste on it. The selection arrives as a mediator message
 * and is stored through SelectedItem. Its setter calls SetSelectedItem, which sorts the node into
 * the Is* flags and the typed Selected* properties that the panel binds to. Delete and edit only
 * post mediator requests for other parts of the program to carry out. Disable changes the model
 * object in place. Copy records the source in the shared DcsSmClipboard, and paste deep-copies the
 * recorded model objects, adds them to the target model and builds matching tree view models.
 * Localized labels are loaded at construction and reloaded when a language-change response
 * arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ASWpfAppNavigator;
using WAIASDCSStringsLibrary;
using System.Globalization;
using AS_DynamicCellSUpervisorData;
using System.Collections.ObjectModel;

namespace WelvaTo.StateMachine
{
    /// <summary>
    /// Its state is mostly derived from SelectedItem, so the panel's bindings stay current only
    /// while every selection change goes through the SelectedItem setter.
    /// </summary>
    public class StateOperationPanelViewModel : ViewModelBase
    {
        #region Members
        /// <summary>
        /// The tree node last received through STTM_SELCHANGED, or null after a project is selected
        /// or when the message carried no tree node.
        /// </summary>
        private SmTreeViewModelBase _selectedItem;
        /// <summary>
        /// Holds the disabled state of the selected transition, action or trigger. OnDisable flips
        /// it, so it must match the model object before a toggle, which SetSelectedItem ensures for
        /// those three node kinds.
        /// </summary>
        private bool _isDisabled;
        /// <summary>
        /// Created here so FieldList is never null right after construction. SetSelectedItem clears
        /// it and PopulateEventFields refills it.
        /// </summary>
        private ObservableCollection<EventField> _fieldlist = new ObservableCollection<EventField>();
        #endregion

        #region Properties
        /// <summary>
        /// The setter raises change notices for the derived flags before SetSelectedItem runs.
        /// SetSelectedItem then raises its own set, so a single assignment produces a burst of
        /// notifications.
        /// </summary>
        public SmTreeViewModelBase SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
                OnPropertyChanged("HasSelection");
                OnPropertyChanged("HasValidSelection");
                OnPropertyChanged("CanBeDisabled");
                SetSelectedItem();
            }
        }

        /// <summary>
        /// A stage node with no children counts as no selection, so an empty stage cannot be
        /// deleted. Copy is also refused for it when CanCopy falls through to this property.
        /// </summary>
        public bool HasSelection
        {
            get
            {
                // A null SelectedItem fails the type test here and reaches the null check below,
                // so this property returns false for null without throwing.
                if (SelectedItem is StageViewModel && SelectedItem.Children.Count == 0)
                {
                    return false;
                }
                return (SelectedItem != null);
            }
        }

        /// <summary>
        /// True for any non-null node except the grouping nodes: stages, action lists and trigger
        /// lists.
        /// </summary>
        public bool HasValidSelection
        {
            get
            {
                return IsValidSelection();
            }
        }

        /// <summary>
        /// True only for transition, action and trigger nodes, the kinds that DisableSelectedItem
        /// knows how to change.
        /// </summary>
        public bool CanBeDisabled
        {
            get
            {
                return CanSelectedItemBeDisabled();
            }
        }

        /// <summary>
        /// These flags are plain auto-properties and raise no notice when set. SetSelectedItem
        /// assigns all of them together and then raises each notice by name, so set them only
        /// through that method.
        /// </summary>
        public bool IsState { get; set; }
        public bool IsTransition { get; set; }
        public bool IsAction { get; set; }
        public bool IsEventAction { get; set; }
        public bool IsTrigger { get; set; }
        public bool IsEventTrigger { get; set; }

        /// <summary>
        /// These typed views of SelectedItem are plain auto-properties as well. At most one of them
        /// is non-null after SetSelectedItem, and it always matches the node's runtime type.
        /// </summary>
        public StateViewModel SelectedState { get; set; }
        public TransitionViewModel SelectedTransition { get; set; }
        public TriggerViewModel SelectedTrigger { get; set; }
        public ActionViewModel SelectedAction { get; set; }

        /// <summary>
        /// True only when a trigger is selected and its model trigger is a CONNECTION trigger.
        /// ShowOtherTrigger covers every other trigger type, so the two are never true together.
        /// </summary>
        public bool ShowConnection
        {
            get
            {
                return GetShowConnection();
            }
        }
        /// <summary>
        /// This is the complement of ShowConnection, except that both are false when no trigger or
        /// model trigger is present.
        /// </summary>
        public bool ShowOtherTrigger
        {
            get
            {
                return GetShowOtherTrigger();
            }
        }

        /// <summary>
        /// Holds the name and type pairs shown for an EVENT action. It is empty for every other
        /// selection, because SetSelectedItem clears it before classifying the node.
        /// </summary>
        public ObservableCollection<EventField> FieldList
        {
            get
            {
                return _fieldlist;
            }
            set
            {
                _fieldlist = value;
                OnPropertyChanged("FieldList");
            }
        }

        /// <summary>
        /// The setter raises its own change notice. SetSelectedItem raises it again at its end,
        /// which refreshes views even when the value did not change.
        /// </summary>
        public bool IsDisabled
        {
            get
            {
                return _isDisabled;
            }
            set
            {
                _isDisabled = value;
                OnPropertyChanged("IsDisabled");
            }
        }
        /// <summary>
        /// Used by every LoadLocalizedString call in this class, including the Enable and Disable
        /// titles that are chosen at selection and toggle time.
        /// </summary>
        public CultureInfo CurrentCulture { get; set; }

        /// <summary>
        /// These localized labels are loaded by LoadStrings and do not notify on their own.
        /// LoadStrings raises their change notices once after loading them all.
        /// </summary>
        public string StateName { get; set; }
        public string StateType { get; set; }
        public string DestinationState { get; set; }
        public string RemoveEvents { get; set; }
        public string NumOfTriggers { get; set; }
        public string NumOfActions { get; set; }
        public string ActionType { get; set; }
        public string ActionAction { get; set; }
        public string DestinationData { get; set; }
        public string DataType { get; set; }
        public string SourceType { get; set; }
        public string SourceData { get; set; }
        public string TriggerType { get; set; }
        public string Condition { get; set; }
        public string ConnectionName { get; set; }
        public string ConnectionState { get; set; }
        public string EditTitle { get; set; }
        public string DeleteTitle { get; set; }
        public string DisableTitle { get; set; }
        public string EventName { get; set; }
        public string EventData { get; set; }
        public string CopyTitle { get; set; }
        public string PasteTitle { get; set; }
        public string Comments { get; set; }
        public string Disabled { get; set; }
        #endregion

        #region Commands
        /// <summary>
        /// Each command is wired in the constructor to a private handler and a can-execute method
        /// declared below.
        /// </summary>
        public RelayCommand DeleteSelectedCommand { get; set; }
        public RelayCommand EditSelectedCommand { get; set; }
        public RelayCommand DisableSelectedCommand { get; set; }
        public RelayCommand CopyCommand { get; set; }
        public RelayCommand PasteCommand { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// The base constructor receives the shared mediator instance. MediatorRegister below then
        /// subscribes this view model to the message IDs that OnMediatorMessageReceived handles.
        /// </summary>
        public StateOperationPanelViewModel()
            : base(DCSMediator.Instance)
        {
            Name = "StateOperationPanelViewModel";
            // The culture is built from the application's language code before LoadStrings runs,
            // because LoadStrings loads nothing while CurrentCulture is null.
            string cultureCode = WelvaTo.Utilities.Utility.GetLanguageCode();
            CurrentCulture = new CultureInfo(cultureCode);
            LoadStrings();

            // The can-execute lambdas read the current selection and clipboard at the time they
            // are evaluated, so enabling follows SelectedItem and DcsSmClipboard without any extra
            // state here.
            DeleteSelectedCommand = new RelayCommand((p) => { OnDelete(); }, (p) => { return CanDelete(); });
            EditSelectedCommand = new RelayCommand((p) => { OnEdit(); }, (p) => { return CanEdit(); });
            DisableSelectedCommand = new RelayCommand((p) => { OnDisable(); }, (p) => { return CanDisable(); });
            CopyCommand = new RelayCommand((p) => { OnCopy(); }, (p) => { return CanCopy(); });
            PasteCommand = new RelayCommand((p) => { OnPaste(); }, (p) => { return CanPaste(); });

            // These registrations match the branches in OnMediatorMessageReceived. A new ID
            // handled there also needs a MediatorRegister call here.
            MediatorRegister(DCSMediatorMessageDefs.STTM_SELCHANGED);
            // Message 508 is registered by its raw number. Its handler expects an AS_Data payload.
            MediatorRegister(508);
            // Message 511 is registered by its raw number. Its handler expects an AS_Trigger
            // payload.
            MediatorRegister(511);
            MediatorRegister(DCSMediatorMessageDefs.PROJECT_SELECTED);
            MediatorRegister(DCSMediatorMessageDefs.LANGUAGE_CHANGING_RESPONSE);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Loads every label for CurrentCulture and then notifies the view. It runs at construction
        /// and again for each language-change response carrying a CultureInfo.
        /// </summary>
        private void LoadStrings()
        {
            // A null culture leaves every label unchanged, which is what they were before this
            // call, null on the very first call.
            if (CurrentCulture == null)
            {
                return;
            }

            // The keys are passed unchanged to StringsHelper, so renaming a resource key means
            // changing the string here.
            StateName = StringsHelper.LoadLocalizedString("DCS_StateName2", CurrentCulture);
            StateType = StringsHelper.LoadLocalizedString("DCS_StateType2", CurrentCulture);
            DestinationState = StringsHelper.LoadLocalizedString("DCS_DestinationState2", CurrentCulture);
            RemoveEvents = StringsHelper.LoadLocalizedString("DCS_RemoveEvents2", CurrentCulture);
            NumOfTriggers = StringsHelper.LoadLocalizedString("DCS_NumTriggers", CurrentCulture);
            NumOfActions = StringsHelper.LoadLocalizedString("DCS_NumActions", CurrentCulture);
            ActionType = StringsHelper.LoadLocalizedString("DCS_ActionType2", CurrentCulture);
            ActionAction = StringsHelper.LoadLocalizedString("DCS_ActionAction2", CurrentCulture);
            DestinationData = StringsHelper.LoadLocalizedString("DCS_DestinationData2", CurrentCulture);
            DataType = StringsHelper.LoadLocalizedString("DCS_DataType2", CurrentCulture);
            SourceType = StringsHelper.LoadLocalizedString("DCS_SourceType2", CurrentCulture);
            SourceData = StringsHelper.LoadLocalizedString("DCS_SourceData2", CurrentCulture);
            TriggerType = StringsHelper.LoadLocalizedString("DCS_TriggerType2", CurrentCulture);
            Condition = StringsHelper.LoadLocalizedString("DCS_Condition2", CurrentCulture);
            ConnectionName = StringsHelper.LoadLocalizedString("DCS_ConnectionName", CurrentCulture);
            ConnectionState = StringsHelper.LoadLocalizedString("DCS_ConnectionState2", CurrentCulture);
            EditTitle = StringsHelper.LoadLocalizedString("DCS_Edit", CurrentCulture);
            DeleteTitle = StringsHelper.LoadLocalizedString("DCS_Delete", CurrentCulture);
            EventName = StringsHelper.LoadLocalizedString("DCS_EventName", CurrentCulture);
            EventData = StringsHelper.LoadLocalizedString("DCS_EventData", CurrentCulture);
            CopyTitle = StringsHelper.LoadLocalizedString("DCS_Copy", CurrentCulture);
            PasteTitle = StringsHelper.LoadLocalizedString("DCS_Paste", CurrentCulture);
            Comments = StringsHelper.LoadLocalizedString("DCS_Comments2", CurrentCulture);
            Disabled = StringsHelper.LoadLocalizedString("DCS_Disabled2", CurrentCulture);
            // This resets DisableTitle to the Disable text whatever IsDisabled is. SetSelectedItem
            // and OnDisable choose the Enable text when the selected item is disabled.
            DisableTitle = StringsHelper.LoadLocalizedString("DCS_Disable", CurrentCulture);

            // Notices are raised after all labels are loaded, so a bound view never mixes labels
            // from two cultures within one refresh.
            OnPropertyChanged("StateName");
            OnPropertyChanged("StateType");
            OnPropertyChanged("DestinationState");
            OnPropertyChanged("RemoveEvents");
            OnPropertyChanged("NumOfTriggers");
            OnPropertyChanged("NumOfActions");
            OnPropertyChanged("ActionType");
            OnPropertyChanged("ActionAction");
            OnPropertyChanged("DestinationData");
            OnPropertyChanged("DataType");
            OnPropertyChanged("SourceType");
            OnPropertyChanged("SourceData");
            OnPropertyChanged("TriggerType");
            OnPropertyChanged("Condition");
            OnPropertyChanged("ConnectionName");
            OnPropertyChanged("ConnectionState");
            OnPropertyChanged("EditTitle");
            OnPropertyChanged("DeleteTitle");
            OnPropertyChanged("EventName");
            OnPropertyChanged("EventData");
            OnPropertyChanged("CopyTitle");
            OnPropertyChanged("PasteTitle");
            OnPropertyChanged("Comments");
            OnPropertyChanged("Disabled");
            OnPropertyChanged("DisableTitle");
        }
        #region IMediator
        /// <summary>
        /// Dispatches on MessageID. IDs that match no branch are ignored.
        /// </summary>
        protected override void OnMediatorMessageReceived(MediatorMessage message)
        {
            if (message.MessageID == DCSMediatorMessageDefs.STTM_SELCHANGED)
            {
                // A payload that is not an SmTreeViewModelBase becomes null through the 'as' cast,
                // so such a message clears the selection instead of failing.
                SmTreeViewModelBase newItem = message.MessageContents as SmTreeViewModelBase;
                SelectedItem = newItem;
            }
            else if (message.MessageID == 508)
            {
                // Only the type of the payload is checked and the payload itself is not stored.
                // The message only re-notifies SelectedAction and tells listeners through
                // STTM_CHANGED that the tree changed.
                AS_Data updateItem = message.MessageContents as AS_Data;
                if (updateItem != null)
                {
                    // Raising the SelectedAction notice makes bound views read the existing
                    // ActionViewModel again, which picks up changes made to its model object
                    // elsewhere.
                    OnPropertyChanged("SelectedAction");
                    PostMediatorMessage(DCSMediatorMessageDefs.STTM_CHANGED, null);
                }
            }
            else if (message.MessageID == 511)
            {
                // Here the payload replaces the selected trigger's model object before the view is
                // re-notified, so the panel shows the new trigger.
                AS_Trigger updateItem = message.MessageContents as AS_Trigger;
                if (updateItem != null)
                {
                    // This line assumes a trigger node is selected, because SelectedTrigger is
                    // null for every other selection kind.
                    SelectedTrigger.CurrentTrigger = updateItem;
                    OnPropertyChanged("SelectedTrigger");
                    // Posting STTM_CHANGED after the replacement lets other listeners react to the
                    // changed trigger.
                    PostMediatorMessage(DCSMediatorMessageDefs.STTM_CHANGED, null);
                }
            }
            else if (message.MessageID == DCSMediatorMessageDefs.PROJECT_SELECTED)
            {
                // Clearing the selection through the setter resets every flag, typed selection and
                // the field list through SetSelectedItem.
                SelectedItem = null;
            }
            else if (message.MessageID == DCSMediatorMessageDefs.LANGUAGE_CHANGING_RESPONSE)
            {
                // Only a CultureInfo payload is used. Any other payload leaves the current culture
                // and labels unchanged.
                CultureInfo newCulture = message.MessageContents as CultureInfo;
                if (newCulture != null)
                {
                    CurrentCulture = newCulture;
                    LoadStrings();
                }
            }
        }
        #endregion

        #region Select State Machine tree item
        /// <summary>
        /// Clears the field list, sets exactly one Is* flag and one Selected* property that match
        /// the node's runtime type, and then raises notices for all of them. When SelectedItem is
        /// null or a grouping node, everything ends up false or null.
        /// </summary>
        private void SetSelectedItem()
        {
            // Clearing first keeps event fields of a previously selected action from being shown
            // for the new node.
            FieldList.Clear();
            // The branches test concrete view model types one by one. A node type that is not
            // listed falls to the final else and shows as no selection.
            if (SelectedItem is StateViewModel)
            {
                IsState = true;
                IsTransition = false;
                IsTrigger = false;
                IsAction = false;
                IsEventAction = false;
                SelectedState = SelectedItem as StateViewModel;
                SelectedTransition = null;
                SelectedTrigger = null;
                SelectedAction = null;
            }
            else if (SelectedItem is TransitionViewModel)
            {
                IsState = false;
                IsTransition = true;
                IsTrigger = false;
                IsAction = false;
                IsEventAction = false;
                SelectedTransition = SelectedItem as TransitionViewModel;
                SelectedState = null;
                SelectedTrigger = null;
                SelectedAction = null;
                // IsDisabled is set only for transitions, actions and triggers, so a later toggle
                // starts from the model's real value. For states and other nodes it keeps its
                // previous value.
                IsDisabled = SelectedTransition.IsDisabled;
                // The button shows the opposite operation. A disabled item offers Enable (key
                // DCS_Enable) and an enabled item offers Disable (key DCS_Disable).
                DisableTitle = (IsDisabled) ? StringsHelper.LoadLocalizedString("DCS_Enable", CurrentCulture) : StringsHelper.LoadLocalizedString("DCS_Disable", CurrentCulture);
                OnPropertyChanged("DisableTitle");
            }
            else if (SelectedItem is ActionViewModel)
            {
                IsState = false;
                IsTransition = false;
                IsTrigger = false;
                SelectedAction = SelectedItem as ActionViewModel;
                // An action whose ActionType is exactly "EVENT" uses the event panel and gets its
                // field list filled. Any other ActionType uses the plain action panel.
                if (SelectedAction.ActionType == "EVENT")
                {
                    IsAction = false;
                    IsEventAction = true;
                    PopulateEventFields(SelectedAction);
                }
                else
                {
                    IsAction = true;
                    IsEventAction = false;
                }
                SelectedState = null;
                SelectedTransition = null;
                SelectedTrigger = null;
                // This copies the action's disabled state for the toggle and title logic, in the
                // same way as the transition branch above.
                IsDisabled = SelectedAction.IsDisabled;
                DisableTitle = (IsDisabled) ? StringsHelper.LoadLocalizedString("DCS_Enable", CurrentCulture) : StringsHelper.LoadLocalizedString("DCS_Disable", CurrentCulture);
                OnPropertyChanged("DisableTitle");
            }
            else if (SelectedItem is TriggerViewModel)
            {
                IsState = false;
                IsTransition = false;
                IsTrigger = true;
                IsAction = false;
                IsEventAction = false;

                SelectedTrigger = SelectedItem as TriggerViewModel;
                SelectedState = null;
                SelectedTransition = null;
                SelectedAction = null;
                IsDisabled = SelectedTrigger.IsDisabled;
                DisableTitle = (IsDisabled) ? StringsHelper.LoadLocalizedString("DCS_Enable", CurrentCulture) : StringsHelper.LoadLocalizedString("DCS_Disable", CurrentCulture);
                OnPropertyChanged("DisableTitle");
            }
            else
            {
                // Used for null and for grouping nodes (stages, action lists, trigger lists).
                // IsDisabled and DisableTitle keep their previous values in this case.
                IsState = false;
                IsTransition = false;
                IsTrigger = false;
                IsAction = false;
                IsEventAction = false;
                SelectedState = null;
                SelectedTransition = null;
                SelectedTrigger = null;
                SelectedAction = null;
            }
            // Notices are raised by name because the flags and Selected* properties are
            // auto-properties. ShowConnection and ShowOtherTrigger are included because they are
            // computed from SelectedTrigger.
            OnPropertyChanged("IsState");
            OnPropertyChanged("IsTransition");
            OnPropertyChanged("IsAction");
            OnPropertyChanged("IsEventAction");
            OnPropertyChanged("IsTrigger");
            OnPropertyChanged("SelectedState");
            OnPropertyChanged("SelectedTransition");
            OnPropertyChanged("SelectedAction");
            OnPropertyChanged("SelectedTrigger");
            OnPropertyChanged("ShowConnection");
            OnPropertyChanged("ShowOtherTrigger");
            OnPropertyChanged("IsDisabled");
        }

        /// <summary>
        /// Returns false when no trigger node is selected or the node holds no model trigger.
        /// Otherwise it compares the model trigger's type with CONNECTION.
        /// </summary>
        private bool GetShowConnection()
        {
            if (SelectedTrigger == null || SelectedTrigger.CurrentTrigger == null)
            {
                return false;
            }
            return (SelectedTrigger.CurrentTrigger.TriggerType == DCS_TriggerType.CONNECTION);
        }

        /// <summary>
        /// Uses the same guards as GetShowConnection but with the comparison inverted, so DATA and
        /// EVENT triggers both show the other-trigger layout.
        /// </summary>
        private bool GetShowOtherTrigger()
        {
            if (SelectedTrigger == null || SelectedTrigger.CurrentTrigger == null)
            {
                return false;
            }
            return (SelectedTrigger.CurrentTrigger.TriggerType != DCS_TriggerType.CONNECTION);
        }

        /// <summary>
        /// Turns each data item of an EVENT action into one EventField of name and type text and
        /// appends it to FieldList. It relies on SetSelectedItem having cleared the list first.
        /// </summary>
        private void PopulateEventFields(ActionViewModel action)
        {
            // This check repeats the caller's EVENT test, so calling the method for other actions
            // adds nothing.
            if (action == null || action.ActionType != "EVENT")
            {
                return;
            }

            // The action's model object must be an AS_Event. Any other model object adds no
            // fields.
            AS_Event eventAction = action.CurrentAction as AS_Event;
            if (eventAction == null)
            {
                return;
            }

            // Items are added in EventDataList order, so the field list follows the order of the
            // event's data.
            foreach (AS_Data data in eventAction.EventDataList)
            {
                string sData = string.Empty;
                string type = string.Empty;
                // For dynamic data the type text describes the source it reads from. If sourceData
                // is null the type text stays empty and the field still appears under its name.
                if (data is AS_DynamicData)
                {
                    AS_DynamicData dynamicData = data as AS_DynamicData;
                    sData = dynamicData.Name;
                    if (dynamicData.sourceData != null)
                    {
                        // The text is the object type followed by a comma and GetStrData's text.
                        // For an event source with a first data item named Count in an event named
                        // Start, the part after the comma is Start.Count.
                        type = dynamicData.sourceData.ObjectType.ToString() + "," + GetStrData(dynamicData.sourceData);
                    }
                }
                else
                {
                    // For plain data the type text is the data's own object type and its StrData,
                    // joined with a comma and no space.
                    sData = data.Name;
                    type = data.ObjectType.ToString() + "," + data.StrData;                       
                }

                // A non-empty DataList overrides the type text chosen above. A list of 3 items,
                // for example, gives the text "Table, 3".
                if (data.DataList != null && data.DataList.Count > 0)
                {
                    type = "Table, " + data.DataList.Count.ToString();
                }

                // Items with a null or empty name are left out, so the field list can be shorter
                // than EventDataList.
                if (!string.IsNullOrEmpty(sData))
                {
                    FieldList.Add(new EventField(sData, type));
                }
            }
        }

        /// <summary>
        /// Produces the part after the comma in a dynamic field's type text. It returns an empty
        /// string for null and for any object type not listed.
        /// </summary>
        private string GetStrData(AS_Data data)
        {
            if (data == null)
            {
                return string.Empty;
            }

            switch (data.ObjectType)
            {

                // Digital I/O and AUTOSTORE sources are shown by their StrData value.
                case DCS_DataObjectType.DIGITALIO:
                case DCS_DataObjectType.AUTOSTORE:
                    return data.StrData;
                // These sources are shown by their name. When the source is an AS_Event with data,
                // the first data item's name is appended after a dot, as in Start.Count. A USER or
                // SYSTEM source that is not an AS_Event gives just its name.
                case DCS_DataObjectType.EVENT:
                case DCS_DataObjectType.USER:
                case DCS_DataObjectType.SYSTEM:
                    AS_Event evt = data as AS_Event;
                    // Only the first data item is used even when the event has several.
                    if (evt != null && evt.EventDataList.Count > 0)
                    {
                        return data.Name + "." + evt.EventDataList[0].Name;
                    }
                    return data.Name;
                default:
                    return string.Empty;
            }
        }
        #endregion

        #region Delete
        /// <summary>
        /// Deletion needs a selection other than an empty stage. The delete itself is done by
        /// whatever handles DELETE_REQ.
        /// </summary>
        private bool CanDelete()
        {
            return HasSelection;
        }

        /// <summary>
        /// The request carries no payload, so its handler must find out what to delete from its own
        /// idea of the current selection.
        /// </summary>
        private void OnDelete()
        {
            PostMediatorMessage(DCSMediatorMessageDefs.DELETE_REQ, null);
        }
        #endregion

        #region Edit
        /// <summary>
        /// Editing is enabled for every non-null node except stages and the action and trigger list
        /// nodes.
        /// </summary>
        private bool CanEdit()
        {
            return IsValidSelection();
        }

        /// <summary>
        /// Grouping nodes are rejected because they have no single model object to edit. The same
        /// rule drives HasValidSelection.
        /// </summary>
        private bool IsValidSelection()
        {
            if(SelectedItem == null)
            {
                return false;
            }

            // Unlike HasSelection, every stage is rejected here, even one with children.
            if ((SelectedItem is StageViewModel) || (SelectedItem is ActionsViewModel) || (SelectedItem is TriggersViewModel))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Like OnDelete, this posts a request with no payload and leaves the actual editing to its
        /// handler.
        /// </summary>
        private void OnEdit()
        {
            PostMediatorMessage(DCSMediatorMessageDefs.EDIT_STTM_REQ, null);
        }
        #endregion

        #region Disable
        private bool CanDisable()
        {
            return CanSelectedItemBeDisabled();
        }

        /// <summary>
        /// Only transitions, actions and triggers can be disabled, and these are the only kinds
        /// DisableSelectedItem changes.
        /// </summary>
        private bool CanSelectedItemBeDisabled()
        {
            if (SelectedItem == null)
            {
                return false;
            }
            if (SelectedItem is TransitionViewModel || SelectedItem is ActionViewModel || SelectedItem is TriggerViewModel)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Toggles the disabled flag, writes it into the selected model object, refreshes the
        /// button title and asks views to redraw through UPDATE_VIEW.
        /// </summary>
        private void OnDisable()
        {     
            // The flag must change before DisableSelectedItem runs, because that method copies
            // IsDisabled into the model object.
            IsDisabled = !IsDisabled;           
            DisableSelectedItem();
            // The title follows the new state. After disabling, the button offers Enable.
            DisableTitle = (IsDisabled) ? StringsHelper.LoadLocalizedString("DCS_Enable", CurrentCulture) : StringsHelper.LoadLocalizedString("DCS_Disable", CurrentCulture);
            OnPropertyChanged("DisableTitle");
            // UPDATE_VIEW is posted with no payload once the model has already changed.
            PostMediatorMessage(DCSMediatorMessageDefs.UPDATE_VIEW, null);
        }

        /// <summary>
        /// Writes IsDisabled into the model object behind the selected transition, action or
        /// trigger and re-notifies the matching Selected* property. Other node kinds are left
        /// unchanged.
        /// </summary>
        private void DisableSelectedItem()
        {
            if (SelectedItem == null)
            {
                return;
            }
            // A null model object is skipped, but the Selected* notice is still raised.
            if (SelectedItem is ActionViewModel)
            {
                ActionViewModel action = SelectedItem as ActionViewModel;
                AS_Data data = action.CurrentAction;
                if (data != null)
                {
                    // The change is made directly on the shared model object, so every view that
                    // holds the same AS_Data sees it.
                    data.IsDisabled = IsDisabled;
                }
                OnPropertyChanged("SelectedAction");
            }
            else if (SelectedItem is TriggerViewModel)
            {
                TriggerViewModel trigger = SelectedItem as TriggerViewModel;
                AS_Trigger curTrigger = trigger.CurrentTrigger;
                if (curTrigger != null)
                {
                    curTrigger.IsDisabled = IsDisabled;
                }
                OnPropertyChanged("SelectedTrigger");
            }
            else if (SelectedItem is TransitionViewModel)
            {
                TransitionViewModel transition = SelectedItem as TransitionViewModel;
                AS_Transition curTrans = transition.CurrentTransition;
                if (curTrans != null)
                {
                    curTrans.IsDisabled = IsDisabled;
                }
                OnPropertyChanged("SelectedTransition");
            }
        }
        #endregion

        #region Copy
        /// <summary>
        /// Action and trigger list nodes can be copied only when their transition exists and its
        /// list has at least one entry. Every other node follows HasSelection, so an empty stage
        /// cannot be copied.
        /// </summary>
        private bool CanCopy()
        {
            // The list nodes are checked first because HasSelection would accept them even when
            // their lists are empty.
            if (SelectedItem is ActionsViewModel)
            {
                ActionsViewModel actions = SelectedItem as ActionsViewModel;
                AS_Transition transition = actions.CurrentTransition;
                if (transition == null || transition.actionList.Count == 0)
                {
                    return false;
                }
                return true;
            }
            else if (SelectedItem is TriggersViewModel)
            {
                TriggersViewModel triggers = SelectedItem as TriggersViewModel;
                AS_Transition transition = triggers.CurrentTransition;
                if (transition == null || transition.triggerList.Count == 0)
                {
                    return false;
                }
                return true;
            }

            // For a null selection this returns false through HasSelection's null check.
            return HasSelection;
        }

        /// <summary>
        /// Records the selected node and its model object in DcsSmClipboard, together with the
        /// owning state, stage and transition found by walking Parent links. Nothing is copied
        /// here; OnPaste makes the copies.
        /// </summary>
        private void OnCopy()
        {
            if (SelectedItem == null)
            {
                return;
            }

            StateViewModel state = null;
            StageViewModel stage = null;
            TransitionViewModel transition = null;

            // Each branch sets HasContent, Source (the model object) and SourceItem (the tree
            // node). CanPaste and OnPaste later tell what was copied by the types of Source and
            // SourceItem.
            if (SelectedItem is StateViewModel)
            {
                // A state copy sets every clipboard field, clearing the stage and transition
                // fields that an earlier copy may have left.
                DcsSmClipboard.HasContent = true;
                state = SelectedItem as StateViewModel;
                DcsSmClipboard.SourceState = state.CurrentState;
                DcsSmClipboard.SourceStage = null;
                DcsSmClipboard.SourceTransition = null;
                DcsSmClipboard.Source = state.CurrentState;
                DcsSmClipboard.SourceItem = state;
                return;
            }
            else if (SelectedItem is StageViewModel)
            {
                // For a stage, SourceState is set only when the parent is a StateViewModel.
                // Otherwise the earlier value stays.
                DcsSmClipboard.HasContent = true;
                stage = SelectedItem as StageViewModel;
                // The walk up the tree uses the 'as' cast, so a parent of an unexpected type stops
                // the walk instead of throwing.
                state = stage.Parent as StateViewModel;
                if (state != null)
                {
                    DcsSmClipboard.SourceState = state.CurrentState;
                }
                DcsSmClipboard.SourceStage = stage.CurrentStage;
                DcsSmClipboard.SourceTransition = null;
                DcsSmClipboard.Source = stage.CurrentStage;
                DcsSmClipboard.SourceItem = stage;
                return;
            }
            else if(SelectedItem is TransitionViewModel)
            {
                // The expected path from a transition is transition, then its stage, then its
                // state. Clipboard fields that this walk does not reach keep their earlier values.
                transition = SelectedItem as TransitionViewModel;
                DcsSmClipboard.HasContent = true;
                DcsSmClipboard.SourceTransition = transition.CurrentTransition;

                // SourceState is looked up only after the stage is found, because the state is
                // reached through the stage's Parent.
                stage = transition.Parent as StageViewModel;
                if (stage != null)
                {
                    DcsSmClipboard.SourceStage = stage.CurrentStage;
                    state = stage.Parent as StateViewModel;
                    if (state != null)
                    {
                        DcsSmClipboard.SourceState = state.CurrentState;
                    }
                }

                DcsSmClipboard.Source = transition.CurrentTransition;
                DcsSmClipboard.SourceItem = transition;
                return;
            }
            else if (SelectedItem is ActionViewModel)
            {
                // Here Source is the action's model object and SourceItem is the ActionViewModel.
                // OnPaste uses that SourceItem type to pick the single-action paste.
                ActionViewModel action = SelectedItem as ActionViewModel;
                DcsSmClipboard.HasContent = true;
                DcsSmClipboard.Source = action.CurrentAction;
                DcsSmClipboard.SourceItem = action;
                // An action can sit directly under an entry or exit stage or under a transition's
                // action list. Each case needs a different walk to reach the owning state.
                SmTreeViewModelBase parent = action.Parent;
                if (parent is StageViewModel)
                {
                    StageViewModel vmStage = parent as StageViewModel;
                    DcsSmClipboard.SourceStage = vmStage.CurrentStage;
                    SmTreeViewModelBase vmStateParent = vmStage.Parent;
                    if (vmStateParent is StateViewModel)
                    {
                        state = vmStateParent as StateViewModel;
                        DcsSmClipboard.SourceState = state.CurrentState;
                    }
                    // An action directly under a stage belongs to no transition, so
                    // SourceTransition is cleared.
                    DcsSmClipboard.SourceTransition = null;
                }
                else if (parent is ActionsViewModel)
                {
                    // For an action in a transition's action list, the walk goes list, transition,
                    // stage, state.
                    ActionsViewModel vmActions = parent as ActionsViewModel;
                    DcsSmClipboard.SourceTransition = vmActions.CurrentTransition;
                    transition = vmActions.Parent as TransitionViewModel;

                    if (transition != null)
                    {
                        stage = transition.Parent as StageViewModel;
                        if (stage != null)
                        {
                            DcsSmClipboard.SourceStage = stage.CurrentStage;
                            state = stage.Parent as StateViewModel;
                            if (state != null)
                            {
                                DcsSmClipboard.SourceState = state.CurrentState;
                            }
                        }
                    }
                }
                return;
            }
            else if (SelectedItem is TriggerViewModel)
            {
                // A trigger is expected to sit under a trigger list node. If it does not, only
                // HasContent, Source and SourceItem are updated.
                TriggerViewModel trigger = SelectedItem as TriggerViewModel;
                DcsSmClipboard.HasContent = true;
                DcsSmClipboard.Source = trigger.CurrentTrigger;
                DcsSmClipboard.SourceItem = trigger;
                // The walk goes trigger list, transition, stage, state, as for actions under a
                // transition.
                SmTreeViewModelBase parent = trigger.Parent;
                if (parent is TriggersViewModel)
                {
                    TriggersViewModel vmTriggers = parent as TriggersViewModel;
                    DcsSmClipboard.SourceTransition = vmTriggers.CurrentTransition;
                    transition = vmTriggers.Parent as TransitionViewModel;

                    if (transition != null)
                    {
                        stage = transition.Parent as StageViewModel;
                        if (stage != null)
                        {
                            DcsSmClipboard.SourceStage = stage.CurrentStage;
                            state = stage.Parent as StateViewModel;
                            if (state != null)
                            {
                                DcsSmClipboard.SourceState = state.CurrentState;
                            }
                        }
                    }
                }
                return;
            }
            else if (SelectedItem is ActionsViewModel)
            {
                // When an action list is copied, Source is its transition. OnPaste therefore reads
                // the actions from SourceItem's CurrentTransition when pasting, not from a list
                // captured here.
                ActionsViewModel actions = SelectedItem as ActionsViewModel;
                DcsSmClipboard.HasContent = true;
                // The Source type is an AS_Transition, not a stage, so the stage checks in
                // CanPaste and OnPaste pass it by and the ActionsViewModel branches handle it.
                DcsSmClipboard.Source = actions.CurrentTransition;
                DcsSmClipboard.SourceItem = actions;
                SmTreeViewModelBase parent = actions.Parent;
                if (parent is TransitionViewModel)
                {
                    StageViewModel vmStage = parent.Parent as StageViewModel;
                    if (vmStage != null)
                    {
                        DcsSmClipboard.SourceStage = vmStage.CurrentStage;
                        SmTreeViewModelBase vmStateParent = vmStage.Parent;
                        if (vmStateParent is StateViewModel)
                        {
                            state = vmStateParent as StateViewModel;
                            DcsSmClipboard.SourceState = state.CurrentState;
                        }
                    }
                    DcsSmClipboard.SourceTransition = actions.CurrentTransition;
                }
                return;
            }
            else if (SelectedItem is TriggersViewModel)
            {
                // Handled like the action list branch, with triggers in place of actions.
                TriggersViewModel triggers = SelectedItem as TriggersViewModel;
                DcsSmClipboard.HasContent = true;
                DcsSmClipboard.Source = triggers.CurrentTransition;
                DcsSmClipboard.SourceItem = triggers;
                SmTreeViewModelBase parent = triggers.Parent;
                if (parent is TransitionViewModel)
                {
                    StageViewModel vmStage = parent.Parent as StageViewModel;
                    if (vmStage != null)
                    {
                        DcsSmClipboard.SourceStage = vmStage.CurrentStage;
                        SmTreeViewModelBase vmStateParent = vmStage.Parent;
                        if (vmStateParent is StateViewModel)
                        {
                            state = vmStateParent as StateViewModel;
                            DcsSmClipboard.SourceState = state.CurrentState;
                        }
                    }
                    DcsSmClipboard.SourceTransition = triggers.CurrentTransition;
                }
            }
        }
        #endregion

        #region Paste
        /// <summary>
        /// Decides whether the clipboard content fits the current selection. Source type checks
        /// come before SourceItem type checks, and the first match decides the result.
        /// </summary>
        private bool CanPaste()
        {
            if(!DcsSmClipboard.HasContent)
            {
                return false;
            }

            // A copied state can always be pasted, whatever is selected, because OnPaste adds it
            // as a new state.
            if (DcsSmClipboard.Source is AS_State)
            {
                return true;
            }
            else if (DcsSmClipboard.Source is AS_ActionStage)
            {
                // Copied action stages go into an action list node or into any stage whose type is
                // not TRANSITION.
                if (SelectedItem is ActionsViewModel)
                {
                    return true;
                }
                else if (SelectedItem is StageViewModel)
                {
                    // The null check on CurrentStage prevents a stage node with no model stage
                    // from passing.
                    StageViewModel vmStage = SelectedItem as StageViewModel;
                    return (vmStage.CurrentStage != null) && (vmStage.CurrentStage.Type != DCS_StageType.TRANSITION);
                }
                return false;
            }
            else if (DcsSmClipboard.Source is AS_TransitionStage)
            {
                // A copied transition stage fits only a stage node whose model stage is of type
                // TRANSITION.
                if (SelectedItem is StageViewModel)
                {
                    StageViewModel vmStage = SelectedItem as StageViewModel;
                    return (vmStage.CurrentStage != null) && (vmStage.CurrentStage.Type == DCS_StageType.TRANSITION);
                }
                return false;
            }
            else if (DcsSmClipboard.SourceItem is TransitionViewModel)
            {
                if (SelectedItem is StageViewModel)
                {
                    StageViewModel vmStage = SelectedItem as StageViewModel;
                    return (vmStage.CurrentStage != null) && (vmStage.CurrentStage.Type == DCS_StageType.TRANSITION);
                }
                return false;
            }
            else if (DcsSmClipboard.SourceItem is ActionViewModel)
            {
                if (SelectedItem is StageViewModel)
                {
                    StageViewModel vmStage = SelectedItem as StageViewModel;
                    return (vmStage.CurrentStage.Type != DCS_StageType.TRANSITION);
                }
                else if (SelectedItem is ActionsViewModel)
                {
                    return true;
                }
                return false;
            }
            else if (DcsSmClipboard.SourceItem is ActionsViewModel)
            {
                // The source list is checked again at paste time, because its transition may have
                // lost all its actions since the copy.
                ActionsViewModel actions = DcsSmClipboard.SourceItem as ActionsViewModel;
                AS_Transition transition = actions.CurrentTransition;
                if (transition == null || transition.actionList.Count == 0)
                {
                    return false;
                }

                if (SelectedItem is StageViewModel)
                {
                    StageViewModel vmStage = SelectedItem as StageViewModel;
                    return (vmStage.CurrentStage.Type != DCS_StageType.TRANSITION);
                }
                return (SelectedItem is ActionsViewModel);
            }
            else if (DcsSmClipboard.SourceItem is TriggerViewModel)
            {
                // A single trigger goes only into a trigger list node.
                return (SelectedItem is TriggersViewModel);
            }
            else if (DcsSmClipboard.SourceItem is TriggersViewModel)
            {
                // Like the action list case, a trigger list source needs a transition with at
                // least one trigger at paste time.
                TriggersViewModel triggers = DcsSmClipboard.SourceItem as TriggersViewModel;
                AS_Transition transition = triggers.CurrentTransition;
                if (transition == null || transition.triggerList.Count == 0)
                {
                    return false;
                }

                return (SelectedItem is TriggersViewModel);
            }

            // Anything else, such as a copied trigger with another node selected, cannot be
            // pasted.
            return false;
        }

        /// <summary>
        /// Makes deep copies of the clipboard content and adds them both to the target model object
        /// and to the tree. Branches follow the order used in CanPaste, and the first matching one
        /// runs. A branch that adds something posts STTM_CHANGED.
        /// </summary>
        private void OnPaste()
        {
            // A state paste does not use the selection. The new state is handed to listeners
            // through ADD_STATE_RESPONSE, and this class adds it to nothing itself.
            if (DcsSmClipboard.Source is AS_State)
            {
                AS_State source = DcsSmClipboard.Source as AS_State;

                //new State name
                string newName = GetValidStateName();
                // The copy gets a fresh name from GetValidStateName and keeps the source's type
                // and RemoveEvents setting.
                AS_State state = new AS_State(newName, source.Type) { RemoveEvents = source.RemoveEvents };
                // Stages are copied by their type. A stage whose copy function returns null, or
                // whose type is not ENTRY, EXIT or TRANSITION, is left out of the new state.
                foreach (AS_Stage stage in source.StageList)
                {
                    AS_Stage newStage = null;
                    switch (stage.Type)
                    {

                        case DCS_StageType.ENTRY:
                            newStage = CopyEntryStage(state, stage);
                            break;
                        case DCS_StageType.EXIT:
                            newStage = CopyExitStage(state, stage);
                            break;
                        case DCS_StageType.TRANSITION:
                            newStage = CopyTransitionStage(state, stage);
                            break;
                        default:
                            break;
                    }

                    if (newStage != null)
                    {
                        state.StageList.Add(newStage);
                    }
                }

                // The state copy is sent as the message payload.
                PostMediatorMessage(DCSMediatorMessageDefs.ADD_STATE_RESPONSE, state);
            }
            else if (DcsSmClipboard.SourceItem is ActionViewModel)
            {
                // CopyAction can return null for action kinds it does not copy. The newData !=
                // null checks below then skip the paste entirely.
                AS_Data action = DcsSmClipboard.Source as AS_Data;
                AS_Data newData = CopyAction(action);
                // The model list and the tree are updated together. The new ActionViewModel gets
                // the target node as parent, so later copies can walk up from it.
                if (SelectedItem is StageViewModel)
                {
                    StageViewModel vmStage = SelectedItem as StageViewModel;
                    AS_ActionStage currentStage = vmStage.CurrentStage as AS_ActionStage;
                    if (currentStage != null && newData != null)
                    {
                        currentStage.ActionList.Add(newData);
                        ActionViewModel newAction = new ActionViewModel(newData, vmStage);
                        vmStage.Children.Add(newAction);
                        // The target node is expanded so that the pasted item is visible.
                        SelectedItem.IsExpanded = true;
                        PostMediatorMessage(DCSMediatorMessageDefs.STTM_CHANGED, null);
                    }
                }
                else if (SelectedItem is ActionsViewModel)
                {
                    ActionsViewModel vmActions = SelectedItem as ActionsViewModel;
                    AS_Transition transition = vmActions.CurrentTransition;
                    if (transition != null && newData != null)
                    {
                        transition.actionList.Add(newData);
                        ActionViewModel vmAction = new ActionViewModel(newData, vmActions);
                        vmActions.Children.Add(vmAction);
                        SelectedItem.IsExpanded = true;
                        PostMediatorMessage(DCSMediatorMessageDefs.STTM_CHANGED, null);
                    }
                }
            }
            else if (DcsSmClipboard.SourceItem is TriggerViewModel)
            {
                // CopyTrigger returns null for trigger types it does not handle, and in that case
                // nothing is added.
                AS_Trigger trigger = DcsSmClipboard.Source as AS_Trigger;
                AS_Trigger newData = CopyTrigger(trigger);
                if (SelectedItem is TriggersViewModel)
                {
                    TriggersViewModel vmTriggers = SelectedItem as TriggersViewModel;
                    AS_Transition transition = vmTriggers.CurrentTransition;
                    if (transition != null && newData != null)
                    {
                        transition.triggerList.Add(newData);
                        TriggerViewModel newTrigger = new TriggerViewModel(newData, vmTriggers);
                        vmTriggers.Children.Add(newTrigger);
                        SelectedItem.IsExpanded = true;
                        PostMediatorMessage(DCSMediatorMessageDefs.STTM_CHANGED, null);
                    }
                }
            }
            else if (DcsSmClipboard.SourceItem is TransitionViewModel)
            {
                // The copied transition goes into the selected stage's TransitionList, and
                // CreateTransitionAndChildrensViewModel builds its full subtree in the tree.
                AS_Transition data = DcsSmClipboard.Source as AS_Transition;
                AS_Transition newData = CopyTransition(data);
                if (SelectedItem is StageViewModel)
                {
                    StageViewModel vmStage = SelectedItem as StageViewModel;
                    if (vmStage.CurrentStage is AS_TransitionStage)
                    {
                        AS_TransitionStage ts = vmStage.CurrentStage as AS_TransitionStage;
                        if (newData != null)
                        {
                            ts.TransitionList.Add(newData);
                            CreateTransitionAndChildrensViewModel(newData, vmStage);
                            SelectedItem.IsExpanded = true;
                            PostMediatorMessage(DCSMediatorMessageDefs.STTM_CHANGED, null);
                        }
                    }
                }
            }
            else if (DcsSmClipboard.Source is AS_ActionStage)
            {
                // Every action of the copied stage is copied. Actions that CopyAction does not
                // handle are dropped, and a stage whose actions all drop pastes nothing.
                List<AS_Data> actions = new List<AS_Data>();
                AS_ActionStage oldStage = DcsSmClipboard.Source as AS_ActionStage;
                foreach (AS_Data data in oldStage.ActionList)
                {
                    AS_Data newData = CopyAction(data);
                    if (newData != null)
                    {
                        actions.Add(newData);
                    }
                }

                if (actions.Count == 0)
                {
                    return;
                }

                // For an action list target, the tree nodes are added even when the list node has
                // no transition, so the tree can then show actions that no model list holds.
                if (SelectedItem is ActionsViewModel)
                {
                    ActionsViewModel vmActions = SelectedItem as ActionsViewModel;
                    AS_Transition transition = vmActions.CurrentTransition;
                    // The model list is changed only when the target transition exists.
                    if (transition != null)
                    {
                        transition.actionList.AddRange(actions);
                    }
                    // View models are created in the same order as the copies were added to the
                    // model list, so tree order matches model order.
                    foreach (AS_Data action in actions)
                    {
                        ActionViewModel vmAction = new ActionViewModel(action, vmActions);
                        vmActions.Children.Add(vmAction);
                    }
                    SelectedItem.IsExpanded = true;
                    PostMediatorMessage(DCSMediatorMessageDefs.STTM_CHANGED, null);
                }
                else if (SelectedItem is StageViewModel)
                {
                    StageViewModel vmStage = SelectedItem as StageViewModel;
                    if (vmStage.CurrentStage is AS_ActionStage)
                    {
                        AS_ActionStage actionStage = vmStage.CurrentStage as AS_ActionStage;
                        if (actionStage.ActionList != null)
                        {
                            actionStage.ActionList.AddRange(actions);
                            foreach (AS_Data action in actions)
                            {
                                ActionViewModel vmAction = new ActionViewModel(action, vmStage);
                                vmStage.Children.Add(vmAction);
                            }
                            SelectedItem.IsExpanded = true;
                            PostMediatorMessage(DCSMediatorMessageDefs.STTM_CHANGED, null);
                        }
                    }
                }
            }
            else if (DcsSmClipboard.Source is AS_TransitionStage)
            {
                // Transitions are copied one by one, and null results are skipped. The paste only
                // happens when at least one copy remains.
                List<AS_Transition> transitions = new List<AS_Transition>();
                AS_TransitionStage oldStage = DcsSmClipboard.Source as AS_TransitionStage;
                foreach (AS_Transition data in oldStage.TransitionList)
                {
                    AS_Transition newData = CopyTransition(data);
                    if (newData != null)
                    {
                        transitions.Add(newData);
                    }
                }

                // Only a stage node whose model stage is an AS_TransitionStage accepts the
                // transitions. Any other selection pastes nothing.
                if (SelectedItem is StageViewModel)
                {
                    StageViewModel vmStage = SelectedItem as StageViewModel;
                    if (vmStage.CurrentStage is AS_TransitionStage)
                    {
                        AS_TransitionStage ts = vmStage.CurrentStage as AS_TransitionStage;
                        if (transitions.Count > 0)
                        {
                            ts.TransitionList.AddRange(transitions);
                            foreach (AS_Transition transition in transitions)
                            {
                                CreateTransitionAndChildrensViewModel(transition, vmStage);
                            }
                            SelectedItem.IsExpanded = true;
                            PostMediatorMessage(DCSMediatorMessageDefs.STTM_CHANGED, null);
                        }
                    }
                }
            }
            else if (DcsSmClipboard.SourceItem is ActionsViewModel)
            {
                // The actions are read from the copied list node's transition now, so they reflect
                // that transition's contents at paste time rather than at copy time.
                List<AS_Data> actions = new List<AS_Data>();
                ActionsViewModel oldActions = DcsSmClipboard.SourceItem as ActionsViewModel;
                // If the source node has since lost its transition, the paste does nothing.
                if (oldActions.CurrentTransition == null)
                {
                    return;
                }

                foreach (AS_Data data in oldActions.CurrentTransition.actionList)
                {
                    AS_Data newData = CopyAction(data);
                    if (newData != null)
                    {
                        actions.Add(newData);
                    }
                }

                if (actions.Count == 0)
                {
                    return;
                }

                if (SelectedItem is ActionsViewModel)
                {
                    ActionsViewModel vmActions = SelectedItem as ActionsViewModel;
                    AS_Transition transition = vmActions.CurrentTransition;
                    if (transition != null)
                    {
                        transition.actionList.AddRange(actions);
                    }
                    foreach (AS_Data action in actions)
                    {
                        ActionViewModel vmAction = new ActionViewModel(action, vmActions);
                        vmActions.Children.Add(vmAction);
                    }
                    SelectedItem.IsExpanded = true;
                    PostMediatorMessage(DCSMediatorMessageDefs.STTM_CHANGED, null);
                }
                else if (SelectedItem is StageViewModel)
                {
                    StageViewModel vmStage = SelectedItem as StageViewModel;
                    if (vmStage.CurrentStage is AS_ActionStage)
                    {
                        AS_ActionStage actionStage = vmStage.CurrentStage as AS_ActionStage;
                        if (actionStage.ActionList != null)
                        {
                            actionStage.ActionList.AddRange(actions);
                        }
                        foreach (AS_Data action in actions)
                        {
                            ActionViewModel vmAction = new ActionViewModel(action, vmStage);
                            vmStage.Children.Add(vmAction);
                        }
                        SelectedItem.IsExpanded = true;
                        PostMediatorMessage(DCSMediatorMessageDefs.STTM_CHANGED, null);
                    }
                }
            }
            else if (DcsSmClipboard.SourceItem is TriggersViewModel)
            {
                // Trigger lists are handled like action lists, but the only accepted target is
                // another trigger list node.
                List<AS_Trigger> triggers = new List<AS_Trigger>();
                TriggersViewModel oldTriggers = DcsSmClipboard.SourceItem as TriggersViewModel;
                if (oldTriggers.CurrentTransition == null)
                {
                    return;
                }

                foreach (AS_Trigger data in oldTriggers.CurrentTransition.triggerList)
                {
                    AS_Trigger newData = CopyTrigger(data);
                    if (newData != null)
                    {
                        triggers.Add(newData);
                    }
                }

                if (triggers.Count == 0)
                {
                    return;
                }

                if (SelectedItem is TriggersViewModel)
                {
                    TriggersViewModel vmTriggers = SelectedItem as TriggersViewModel;
                    AS_Transition transition = vmTriggers.CurrentTransition;
                    if (transition != null)
                    {
                        transition.triggerList.AddRange(triggers);
                    }
                    foreach (AS_Trigger trigger in triggers)
                    {
                        TriggerViewModel newTrigger = new TriggerViewModel(trigger, vmTriggers);
                        vmTriggers.Children.Add(newTrigger);
                    }

                    SelectedItem.IsExpanded = true;
                    PostMediatorMessage(DCSMediatorMessageDefs.STTM_CHANGED, null);
                }
            }
        }

        /// <summary>
        /// Builds the tree for a newly pasted transition under the given stage node: the transition
        /// node, then a trigger list node and an action list node, each filled with one child per
        /// model entry.
        /// </summary>
        private void CreateTransitionAndChildrensViewModel(AS_Transition trans, StageViewModel vmStage)
        {
            if (trans == null || vmStage == null)
            {
                return;
            }

            // The transition node is added to the stage before its children are built, so it
            // appears even if its model transition turns out to be null below.
            TransitionViewModel newTran = new TransitionViewModel(trans, vmStage, 0);
            vmStage.Children.Add(newTran);


            // The children are built from the view model's CurrentTransition, not from trans
            // directly. When it is null, the transition node stays without children.
            if (newTran.CurrentTransition == null)
            {
                return;
            }

            // The trigger list node is added before the action list node, and that fixes their
            // order under the transition.
            TriggersViewModel triggers = new TriggersViewModel(newTran);
            newTran.Children.Add(triggers);
            foreach (AS_Trigger tri in newTran.CurrentTransition.triggerList)
            {
                triggers.Children.Add(new TriggerViewModel(tri, triggers));
            }

            ActionsViewModel actions = new ActionsViewModel(newTran);
            newTran.Children.Add(actions);
            foreach (AS_Data da in newTran.CurrentTransition.actionList)
            {
                actions.Children.Add(new ActionViewModel(da, actions));
            }
        }

        /// <summary>
        /// Finds the first name of the form "New State" followed by a number, counting from 1, that
        /// no state on the canvas uses. If "New State1" and "New State2" both exist, the result is
        /// "New State3".
        /// </summary>
        private string GetValidStateName()
        {
            string stateName = "New State";
            string name = "New State1";
            int index = 1;
            while (true)
            {
                // The state list is read again on each pass. The loop ends only when a free name
                // is found.
                ObservableCollection<StateViewModel> states = StateMachineCanvasViewModel.Instance().States;
                // Names are compared with !=, which is an ordinal, case-sensitive comparison, so
                // "new state1" does not block "New State1".
                bool isValid = states.All(st => st.StateName != name);
                if (isValid)
                {
                    return name;
                }
                else
                {
                    // The index goes up before the name is rebuilt, so the second name tried is
                    // "New State2".
                    index += 1;
                    name = stateName + index;
                }
            }
        }

        /// <summary>
        /// Returns a new entry stage with copies of the source's actions. If the source is not an
        /// AS_EntryStage, the result is an empty entry stage.
        /// </summary>
        private AS_Stage CopyEntryStage(AS_State state, AS_Stage data)
        {
            List<AS_Data> actions = new List<AS_Data>();
            // The type test uses AS_EntryStage but the cast uses AS_ActionStage, so this branch
            // relies on an entry stage being an AS_ActionStage.
            if (data is AS_EntryStage)
            {
                AS_ActionStage actionStage = data as AS_ActionStage;
                foreach(AS_Data action in actionStage.ActionList)
                {
                    AS_Data newData = CopyAction(action);
                    if (newData != null)
                    {
                        actions.Add(newData);
                    }
                }                
            }

            // Actions that CopyAction cannot copy are missing from the new stage, so it can hold
            // fewer actions than the source.
            return new AS_EntryStage(actions);
        }

        /// <summary>
        /// Same as CopyEntryStage, but for exit stages.
        /// </summary>
        private AS_Stage CopyExitStage(AS_State state, AS_Stage data)
        {
            List<AS_Data> actions = new List<AS_Data>();
            if (data is AS_ExitStage)
            {
                AS_ActionStage actionStage = data as AS_ActionStage;
                foreach (AS_Data action in actionStage.ActionList)
                {
                    AS_Data newData = CopyAction(action);
                    if (newData != null)
                    {
                        actions.Add(newData);
                    }
                }
            }

            return new AS_ExitStage(actions);
        }

        /// <summary>
        /// Returns a new transition stage with copies of each transition, and returns null when the
        /// source is not an AS_TransitionStage, so OnPaste leaves the stage out.
        /// </summary>
        private AS_Stage CopyTransitionStage(AS_State state, AS_Stage data)
        {
            if (data is AS_TransitionStage)
            {
                AS_TransitionStage transStage = data as AS_TransitionStage;
                List<AS_Transition> transitions = new List<AS_Transition>();
                foreach(AS_Transition trans in transStage.TransitionList)
                {
                    AS_Transition newTrans = CopyTransition(trans);
                    if (newTrans != null)
                    {
                        transitions.Add(newTrans);
                    }
                }
                // The stage's destinationState is carried over as the same object, not as a copy.
                return new AS_TransitionStage(transitions) { destinationState = transStage.destinationState };
            }
            return null;
        }

        /// <summary>
        /// Deep-copies a transition's triggers and actions, dropping those the copy functions
        /// return null for. The destination is passed on either by name or as the existing
        /// destinationState object.
        /// </summary>
        private AS_Transition CopyTransition(AS_Transition data)
        {
            if (data == null)
            {
                return null;
            }

            // Triggers are copied in list order, so the copy keeps the source's evaluation order
            // apart from any dropped entries.
            List<AS_Trigger> triggers = new List<AS_Trigger>();
            foreach (AS_Trigger trigger in data.triggerList)
            {
                AS_Trigger newTrigger = CopyTrigger(trigger);
                if (newTrigger != null)
                {
                    triggers.Add(newTrigger);
                }
            }
            
            List<AS_Data> actions = new List<AS_Data>();
            foreach (AS_Data action in data.actionList)
            {
                AS_Data newAction = CopyAction(action);
                if (newAction != null)
                {
                    actions.Add(newAction);
                }
            }

            // When there is no destinationState object, the constructor taking destinationName is
            // used instead.
            if (data.destinationState == null)
            {
                return new AS_Transition(data.destinationName, triggers, actions);  
            }

            // The source's destinationState object is handed to the constructor, and no copy of it
            // is made in this method.
            return new AS_Transition(data.destinationState, triggers, actions);           
        }

        /// <summary>
        /// Copies an action by its model type. An AS_Event comes back as the event copy, an
        /// AS_DynamicData comes back as a new dynamic data built from a copy of itself and its
        /// source, and every other kind comes back as null.
        /// </summary>
        private AS_Data CopyAction(AS_Data data)
        {
            AS_Data srcData = null;
            // srcData depends on the object type. USER and SYSTEM use CopyAsData, EVENT uses
            // CopyEventData, and any other type leaves srcData null.
            switch (data.ObjectType)
            {
                case DCS_DataObjectType.USER:
                case DCS_DataObjectType.SYSTEM:
                    srcData = CopyAsData(data);
                    break;
                case DCS_DataObjectType.EVENT:
                    srcData = CopyEventData(data);
                    break;
                default:
                    break;
            }

            // An AS_Event returns srcData, which is null when the event's ObjectType is not EVENT,
            // USER or SYSTEM.
            if(data is AS_Event)
            {
                return srcData;
            }
            else if(data is AS_DynamicData)
            {
                // The dynamic copy combines the copied target, a copy of the source data and the
                // original Action value.
                AS_DynamicData dynaData = data as AS_DynamicData;
                AS_Data destData = CopySourceData(dynaData.sourceData);
                return new AS_DynamicData(srcData, destData, dynaData.Action);
            }

            // Plain AS_Data that is neither an event nor dynamic data is not copied. Callers drop
            // the null result.
            return null;
        }

        /// <summary>
        /// Rebuilds an event with the same name and RemoveFromQueue setting. Only AS_DynamicData
        /// entries of the event are kept. Any other input returns null.
        /// </summary>
        private AS_Data CopyEventData(AS_Data data)
        {
            if (data is AS_Event)
            {
                AS_Event evt = data as AS_Event;
                List<AS_Data> datas = new List<AS_Data>();
                foreach (AS_Data eveData in evt.EventDataList)
                {
                    // Other entries in EventDataList are not copied, so the new event can have
                    // fewer data items.
                    if (eveData is AS_DynamicData)
                    {
                        AS_DynamicData dynaData = eveData as AS_DynamicData;
                        AS_Data destData = CopySourceData(dynaData.sourceData);
                        // Each entry is rebuilt from its name and object type, together with a
                        // copy of its source data, and no other fields of the entry are copied
                        // here.
                        AS_DynamicData newData = new AS_DynamicData(new AS_Data(eveData.Name, dynaData.ObjectType), destData);
                        datas.Add(newData);
                    }
                }

                // The event's name and RemoveFromQueue flag are passed through unchanged.
                return new AS_Event(evt.Name, evt.RemoveFromQueue, datas);
            }
            return null;
        }

        /// <summary>
        /// Copies the data that a dynamic value or trigger reads from, by object type. Null comes
        /// back as null, and any case that does not return early falls back to AS_Data's copy
        /// constructor.
        /// </summary>
        private AS_Data CopySourceData(AS_Data data)
        {
            if (data == null)
            {
                return null;
            }
            
            // USER, SYSTEM and digital I/O go through CopyAsData, which also copies the typed
            // value.
            switch (data.ObjectType)
            { 
                case DCS_DataObjectType.USER:
                case DCS_DataObjectType.SYSTEM:
                case DCS_DataObjectType.DIGITALIO:
                    return CopyAsData(data);
                case DCS_DataObjectType.EVENT:
                    AS_Event evt = data as AS_Event;
                    // An event source is reduced to its name plus its first data item's name. An
                    // event with no data, or a non-AS_Event object, falls through to the copy
                    // constructor below.
                    if (evt != null && evt.EventDataList != null && evt.EventDataList.Count > 0)
                    {
                        return new AS_Event(evt.Name, new AS_Data(evt.EventDataList[0].Name));
                    }
                    break;
                case DCS_DataObjectType.AUTOSTORE:
                    AS_SystemData sysData = data as AS_SystemData;
                    if (sysData != null)
                    {
                        // An AUTOSTORE source is rebuilt from its SystemType and Format only.
                        return new AS_SystemData(sysData.SystemType, sysData.Format);
                    }
                    break;
                default:
                    break;
            }

            // Reached for every other object type and for EVENT or AUTOSTORE sources that did not
            // match the checks above.
            return new AS_Data(data);
        }

        /// <summary>
        /// Copies data through AS_Data's copy constructor and then sets the single value field that
        /// matches data.Type. BOOL sets BoolData, INT sets IntData, and so on.
        /// </summary>
        private AS_Data CopyAsData(AS_Data data)
        {
            if (data == null)
            {
                return null;
            }
            // The switch is on the data's value type (Type), not its object type.
            switch (data.Type)
            {
                case DCS_DataType.BOOL:
                    return new AS_Data(data) { BoolData = data.BoolData };
                case DCS_DataType.CHAR:
                    return new AS_Data(data) { CharData = data.CharData };
                case DCS_DataType.DOUBLE:
                    return new AS_Data(data) { DoubleData = data.DoubleData };
                case DCS_DataType.INT:
                    return new AS_Data(data) { IntData = data.IntData };
                default: 
                    // Every other value type, including string data, gets StrData copied.
                    return new AS_Data(data) { StrData = data.StrData };
            }
        }

        /// <summary>
        /// Copies DATA, EVENT and CONNECTION triggers through their own helpers. Other types, or a
        /// trigger whose runtime class does not match its TriggerType, come back as null.
        /// </summary>
        private AS_Trigger CopyTrigger(AS_Trigger data)
        {
            if (data == null)
            {
                return null;
            }
            // The runtime class is found from TriggerType. A failed 'as' cast gives null, which
            // the helper then returns.
            switch (data.TriggerType)
            {
                case DCS_TriggerType.DATA:
                    AS_DataTrigger dataTrigger = data as AS_DataTrigger;
                    return CopyDataTrigger(dataTrigger);                    
                case DCS_TriggerType.EVENT:
                    AS_EventTrigger evtTrigger = data as AS_EventTrigger;
                    return CopyEventTrigger(evtTrigger);
                case DCS_TriggerType.CONNECTION:
                    AS_ConnectionTrigger conTrigger = data as AS_ConnectionTrigger;
                    if (conTrigger != null)
                    {
                        return new AS_ConnectionTrigger(conTrigger.ConnectionName, conTrigger.RequiredState);
                    }
                    break;
                default:
                    break;
            }

            // Reached by a CONNECTION trigger that is not an AS_ConnectionTrigger and by unknown
            // trigger types.
            return null;
        }

        /// <summary>
        /// Copies a data trigger: the destination through AS_Data's copy constructor, the source
        /// through CopySourceData so event and system sources keep their shape, and the same
        /// Condition value.
        /// </summary>
        private AS_DataTrigger CopyDataTrigger(AS_DataTrigger data)
        {
            if (data == null)
            {
                return null;
            }
            // The destination uses only the copy constructor and does not go through CopyAsData,
            // so its typed value is whatever that constructor copies.
            AS_Data dest = new AS_Data(data.DestData);
            AS_Data src = CopySourceData(data.SrcData);                    
            return new AS_DataTrigger(dest, src, data.Condition);            
        }

        /// <summary>
        /// Copies an event trigger and each of its data triggers. Data triggers that copy to null
        /// are dropped.
        /// </summary>
        private AS_EventTrigger CopyEventTrigger(AS_EventTrigger data)
        {
            if (data == null)
            {
                return null;
            }
            List<AS_DataTrigger> dataTriggers = new List<AS_DataTrigger>();
            foreach (AS_DataTrigger dataTrigger in data.DataList)
            {
                AS_DataTrigger newData = CopyDataTrigger(dataTrigger);
                if (newData != null)
                {
                    dataTriggers.Add(newData);
                }
            }
            // Event name, source component and RemoveFromQueue are passed through unchanged
            // together with the copied condition list.
            return new AS_EventTrigger(data.EventName, data.SourceComponent, data.RemoveFromQueue, dataTriggers);
        }
        #endregion

        #endregion
    }
}
