/*
 * Backs a dialog that creates or edits one state-machine trigger: a PLC, CFG, event, event-data or
 * connection trigger, each with a destination, a comparison condition and, for data triggers, a
 * source value. Groups of bool flags act as radio buttons; setting one to true clears its siblings
 * and records the matching enum value, and the builders read those values when OK is pressed. A
 * caller sets ParentTrigger when working on the data of an event trigger and then calls Initialize
 * with the system snapshot and configuration items. To edit an existing trigger it calls
 * LoadTrigger afterwards, because the load steps search the lists that Initialize fills. OnOk
 * turns the current choices into AS_Data and trigger objects, posts them through mediator messages
 * and closes the dialog; for event data, one data trigger per event field is collected in DataList
 * while the user moves between fields.
 */
#region Using Directives

using ASSystemDataHelper;
using ASWpfAppNavigator;
using AS_DynamicCellSUpervisorData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using WelvaTo.Behavior;
using WelvaTo.StateMachine;
using WelvaTo.ViewModels;
using WAIASDCSStringsLibrary;
using WAIASDCSUIManager;

#endregion


namespace WelvaTo.StateMachineDialogs
{
    /// <summary>
    /// An exclusive flag group only enforces exclusivity when a flag is set to true. Setting a flag
    /// to false leaves its siblings alone, so a group can end up with nothing chosen. The setters
    /// call each other, but a sibling set to false only raises its own notification, so the
    /// recursion stops after one level.
    /// </summary>
    public class DCSTriggerViewModel : AsDialogViewModelBase
    {
        #region Attribute Members

        /// <summary>
        /// Every event from the last snapshot. EventsList, EventSourceList and EventDataItemsList
        /// are rebuilt from it, and are sometimes narrowed to a single event.
        /// </summary>
        private List<AsEvent> _allEvents = new List<AsEvent>();
        /// <summary>
        /// Every PLC item from the snapshot. PlcItemsList and PlcSourceList are built from it, and
        /// the source list is filtered by the destination's data type.
        /// </summary>
        private List<AsPlcItem> _allPlcItems = new List<AsPlcItem>();
        /// <summary>
        /// Component names offered as destinations for a connection trigger.
        /// </summary>
        private List<string> _activeComponents = new List<string>();
        /// <summary>
        /// Private copy of the configuration items passed to Initialize. It is cleared and refilled
        /// on each load and never replaced.
        /// </summary>
        private readonly List<AsCfgItem> _allCfgItems = new List<AsCfgItem>();

        /// <summary>
        /// Trigger kind flags. Each true setter records CurrentTriggerType and shows or hides the
        /// condition and source sections.
        /// </summary>
        private bool _isPlcTrigger;
        private bool _isCfgTrigger;
        private bool _isEventTrigger;
        private bool _isEventDataTrigger;
        private bool _isConnectionTrigger;

        /// <summary>
        /// Condition flags. Each true setter records its DCS_TriggerCondition in CurrentCondition,
        /// which the trigger builders read.
        /// </summary>
        private bool _isEQ;
        private bool _isNOTEQ;
        private bool _isGT;
        private bool _isLT;
        private bool _isGTE;
        private bool _isLTE;

        /// <summary>
        /// Source kind flags. Each true setter records CurrentSourceType and refreshes the matching
        /// source list or input control.
        /// </summary>
        private bool _isStaticText; 
        private bool _isCfgItem;
        private bool _isPlcItem;
        private bool _isEventData;
        private bool _isSystemData;
        /// <summary>
        /// True only while the destination type is string and no enum picker is shown; SetDataType
        /// and UpdateSourceList recompute it.
        /// </summary>
        private bool _enableSystemData;

        /// <summary>
        /// Text typed for a static source; GetSourceValue parses it against CurrentDataType.
        /// </summary>
        private string _sourceValue;
        private bool _booleanValue;

        /// <summary>
        /// Which static-source input is visible. The textbox, radio button and enum setters clear
        /// the other two on true, so at most one of the three is true.
        /// </summary>
        private bool _showTextbox;
        private bool _showRadioButton;
        private bool _addAnother;

        /// <summary>
        /// Destination lists bound to the view. In edit mode the Initialize methods narrow them to
        /// the single loaded item.
        /// </summary>
        private ObservableCollection<AsPlcItem> _plcItemsList = new ObservableCollection<AsPlcItem>();
        private ObservableCollection<AsCfgItem> _cfgItemsList = new ObservableCollection<AsCfgItem>();
        private ObservableCollection<AsEvent> _eventsList = new ObservableCollection<AsEvent>();
        private ObservableCollection<SmEventViewModel> _eventDataItemsList = new ObservableCollection<SmEventViewModel>();
        private ObservableCollection<string> _componentsList = new ObservableCollection<string>(); // Connection Components
        /// <summary>
        /// -1 means nothing is selected. The setters turn an index into SelectedItem or
        /// SelectedSource.
        /// </summary>
        private int _selectedItemIndex = -1;
        private int _selectedSourceIndex = -1;

        /// <summary>
        /// Source lists. The PLC and CFG lists hold only items whose value type matches
        /// CurrentDataType.
        /// </summary>
        private ObservableCollection<AsPlcItem> _plcSourceList = new ObservableCollection<AsPlcItem>();
        private ObservableCollection<AsCfgItem> _cfgSourceList = new ObservableCollection<AsCfgItem>();
        private ObservableCollection<SmEventViewModel> _eventSourceList = new ObservableCollection<SmEventViewModel>();

        /// <summary>
        /// Condition and source sections are hidden for event and connection triggers, and for tree
        /// nodes that are not top-level leaf fields.
        /// </summary>
        private bool _showSource;
        private bool _showCondition;
        private bool _removeFromQueue;
        private bool _showAddAnother;

        /// <summary>
        /// Connection state flags, kept exclusive like the other groups; each true setter records
        /// ConnectionState.
        /// </summary>
        private bool _connectionConnected;
        private bool _connectionInitialized;
        private bool _connectionError;

        /// <summary>
        /// System data kind and its format string. Choosing a kind clears Format.
        /// </summary>
        private bool _isDateTime;
        private bool _isGuid;
        private string _format;

        /// <summary>
        /// The event trigger whose data is being edited; null for every other trigger kind.
        /// </summary>
        private AS_EventTrigger _parentTrigger;

        /// <summary>
        /// Returned by Instance(). Every constructor call overwrites it, so Instance() yields the
        /// most recently constructed model.
        /// </summary>
        private static DCSTriggerViewModel _self;

        /// <summary>
        /// RemoveFromQueue flag for an event-field source. It is separate from RemoveFromQueue,
        /// which belongs to an event trigger itself.
        /// </summary>
        private bool _removeFromQueueSrc;
        private bool _isNumeral;
        private NumericTextbox.MaskType _maskType;
        private bool _showEnums;
        private ObservableCollection<string> _enumsList = new ObservableCollection<string>();
        /// <summary>
        /// Index into EnumsList. -1 means no enum value is chosen, and SetFieldSource and OnOk skip
        /// that case.
        /// </summary>
        private int _selectedEnum;

        private string _comments = "";
        #endregion

        #region Public Properties
        public bool IsPlcTrigger
        {
            get { return _isPlcTrigger; }
            set
            {
                // The backing field is stored before the siblings are cleared, and the siblings
                // are cleared before SelectedItemIndex is reset. This way SetSelectedItem(-1)
                // already sees PLC as the only chosen kind.
                _isPlcTrigger = value;
                if (_isPlcTrigger)
                {
                    IsCfgTrigger = false;
                    IsEventTrigger = false;
                    IsEventDataTrigger = false;
                    IsConnectionTrigger = false;
                    CurrentTriggerType = DCS_TriggerType.PLC;
                    // Resetting the index runs SetSelectedItem, which clears SelectedItem and the
                    // typed source values.
                    SelectedItemIndex = -1;
                    ShowCondition = true;
                    ShowSource = true;
                }
                OnPropertyChanged("IsPlcTrigger");
            }
        }

        public bool IsCfgTrigger
        {
            get { return _isCfgTrigger; }
            set
            {
                _isCfgTrigger = value;
                if (_isCfgTrigger)
                {
                    IsPlcTrigger = false;
                    IsEventTrigger = false;
                    IsEventDataTrigger = false;
                    IsConnectionTrigger = false;
                    // CurrentTriggerType takes the same value as for a PLC trigger.
                    CurrentTriggerType = DCS_TriggerType.PLC;
                    SelectedItemIndex = -1;
                    ShowCondition = true;
                    ShowSource = true;
                }
                OnPropertyChanged("IsCfgTrigger");
            }
        }

        public bool IsEventTrigger
        {
            get { return _isEventTrigger; }
            set
            {
                _isEventTrigger = value;
                if (_isEventTrigger)
                {
                    IsPlcTrigger = false;
                    IsCfgTrigger = false;
                    IsEventDataTrigger = false;
                    IsConnectionTrigger = false;
                    CurrentTriggerType = DCS_TriggerType.Event;
                    SelectedItemIndex = -1;
                    // An event trigger is defined by its event and RemoveFromQueue, so the
                    // condition and source sections are hidden.
                    ShowCondition = false;
                    ShowSource = false;
                }
                OnPropertyChanged("IsEventTrigger");
            }
        }

        public bool IsEventDataTrigger
        {
            get { return _isEventDataTrigger; }
            set
            {
                _isEventDataTrigger = value;
                // SelectedItemIndex is not reset here. SetSelectedItem(int) ignores index changes
                // while this flag is true, because the destination comes from the event field tree
                // instead.
                if (_isEventDataTrigger)
                {
                    IsCfgTrigger = false;
                    IsPlcTrigger = false;
                    IsEventTrigger = false;
                    IsConnectionTrigger = false;
                    CurrentTriggerType = DCS_TriggerType.PLC;
                    ShowCondition = true;
                    ShowSource = true;
                }
                OnPropertyChanged("IsEventDataTrigger");
            }
        }

        public bool IsConnectionTrigger
        {
            get { return _isConnectionTrigger; }
            set
            {
                _isConnectionTrigger = value;
                if (_isConnectionTrigger)
                {
                    IsCfgTrigger = false;
                    IsPlcTrigger = false;
                    IsEventTrigger = false;
                    IsEventDataTrigger = false;
                    // A connection trigger uses a component and a required state, so the condition
                    // and source sections are hidden.
                    CurrentTriggerType = DCS_TriggerType.Connection;
                    SelectedItemIndex = -1;
                    ShowCondition = false;
                    ShowSource = false;
                }
                OnPropertyChanged("IsConnectionTrigger");
            }
        }

        /// <summary>
        /// All six condition flags follow the same pattern: a true value clears the other five and
        /// sets CurrentCondition. SetCondition drives them when a stored trigger is loaded.
        /// </summary>
        public bool IsEQ
        {
            get { return _isEQ; }
            set
            {
                _isEQ = value;
                if (_isEQ)
                {
                    IsNOTEQ = false;
                    IsGT = false;
                    IsLT = false;
                    IsGTE = false;
                    IsLTE = false;
                    CurrentCondition = DCS_TriggerCondition.Equal;
                }
                OnPropertyChanged("IsEQ");
            }
        }

        public bool IsNOTEQ
        {
            get { return _isNOTEQ; }
            set
            {
                _isNOTEQ = value;
                if (_isNOTEQ)
                {
                    IsEQ = false;
                    IsGT = false;
                    IsLT = false;
                    IsGTE = false;
                    IsLTE = false;
                    CurrentCondition = DCS_TriggerCondition.NotEqual;
                }
                OnPropertyChanged("IsNOTEQ");
            }
        }

        public bool IsGT
        {
            get { return _isGT; }
            set
            {
                _isGT = value;
                if (_isGT)
                {
                    IsEQ = false;
                    IsNOTEQ = false;
                    IsLT = false;
                    IsGTE = false;
                    IsLTE = false;
                    CurrentCondition = DCS_TriggerCondition.GreaterThan;
                }
                OnPropertyChanged("IsGT");
            }
        }

        public bool IsLT
        {
            get { return _isLT; }
            set
            {
                _isLT = value;
                if (_isLT)
                {
                    IsEQ = false;
                    IsNOTEQ = false;
                    IsGT = false;
                    IsGTE = false;
                    IsLTE = false;
                    CurrentCondition = DCS_TriggerCondition.LessThan;
                }
                OnPropertyChanged("IsLT");
            }
        }

        public bool IsGTE
        {
            get { return _isGTE; }
            set
            {
                _isGTE = value;
                if (_isGTE)
                {
                    IsEQ = false;
                    IsNOTEQ = false;
                    IsGT = false;
                    IsLT = false;
                    IsLTE = false;
                    CurrentCondition = DCS_TriggerCondition.GreaterThanOrEqual;
                }
                OnPropertyChanged("IsGTE");
            }
        }

        public bool IsLTE
        {
            get { return _isLTE; }
            set
            {
                _isLTE = value;
                if (_isLTE)
                {
                    IsEQ = false;
                    IsGT = false;
                    IsLT = false;
                    IsGTE = false;
                    IsNOTEQ = false;
                    CurrentCondition = DCS_TriggerCondition.LessThanOrEqual;
                }
                OnPropertyChanged("IsLTE");
            }
        }

        public bool IsStaticText
        {
            get { return _isStaticText; }
            set
            {
                _isStaticText = value;
                if (_isStaticText)
                {
                    IsCfgItem = false;
                    IsPlcItem = false;
                    IsEventData = false;
                    IsSystemData = false;
                    CurrentSourceType = DCS_DataObjectType.Text;
                    // SetShowTextbox picks the textbox, radio buttons or enum list from the
                    // destination; it does nothing while SelectedItem is null.
                    SetShowTextbox();
                }
                OnPropertyChanged("IsStaticText");
            }
        }

        public bool IsCfgItem
        {
            get { return _isCfgItem; }
            set
            {
                _isCfgItem = value;
                if (_isCfgItem)
                {
                    IsStaticText = false;
                    IsPlcItem = false;
                    IsEventData = false;
                    IsSystemData = false;
                    CurrentSourceType = DCS_DataObjectType.CFG;
                    // The CFG source list is rebuilt with matching types only. For example, a
                    // DOUBLE destination lists only configuration items whose value type maps to
                    // Double.
                    UpdateCfgSourceList();
                }
                OnPropertyChanged("IsCfgItem");
            }
        }

        public bool IsPlcItem
        {
            get { return _isPlcItem; }
            set
            {
                _isPlcItem = value;
                if (_isPlcItem)
                {
                    IsStaticText = false;
                    IsCfgItem = false;
                    IsEventData = false;
                    IsSystemData = false;
                    CurrentSourceType = DCS_DataObjectType.PLC;
                    // Same filtering as for CFG, applied to the PLC items from the snapshot.
                    UpdatePlcSourceList();
                }
                OnPropertyChanged("IsPlcItem");
            }
        }

        public bool IsEventData
        {
            get { return _isEventData; }
            set
            {
                _isEventData = value;
                if (_isEventData)
                {
                    IsStaticText = false;
                    IsCfgItem = false;
                    IsPlcItem = false;
                    IsSystemData = false;
                    CurrentSourceType = DCS_DataObjectType.Event;
                    // The event source list is rebuilt with only those events that have at least
                    // one field.
                    UpdateEventDataSourceList();
                }
                OnPropertyChanged("IsEventData");
            }
        }

        public bool IsSystemData
        {
            get { return _isSystemData; }
            set
            {
                _isSystemData = value;
                if (_isSystemData)
                {
                    IsStaticText = false;
                    IsCfgItem = false;
                    IsPlcItem = false;
                    IsEventData = false;
                    // No list is needed here; SystemDataType and Format fully describe a system
                    // data source.
                    CurrentSourceType = DCS_DataObjectType.System;
                }
                OnPropertyChanged("IsSystemData");
            }
        }

        public bool EnableSystemData
        {
            get { return _enableSystemData; }
            set
            {
                _enableSystemData = value;
                OnPropertyChanged("EnableSystemData");
            }
        }

        public string SourceValue
        {
            get { return _sourceValue; }
            set
            {
                _sourceValue = value;
                OnPropertyChanged("SourceValue");
            }
        }

        public bool BooleanValue
        {
            get { return _booleanValue; }
            set
            {
                _booleanValue = value;
                OnPropertyChanged("BooleanValue");
                // A static boolean source also stores the boxed bool in SelectedSource, but
                // CreateSrcData builds its value from BooleanValue.
                SelectedSource = _booleanValue;
            }
        }

        public bool ShowTextbox
        {
            get { return _showTextbox; }
            set
            {
                _showTextbox = value;
                if (_showTextbox)
                {
                    // The siblings' backing fields are written directly rather than through their
                    // setters, and all three notifications are raised so the view updates every
                    // control together.
                    _showRadioButton = false; 
                    _showEnums = false;
                }
                OnPropertyChanged("ShowTextbox");
                OnPropertyChanged("ShowRadioButton");
                OnPropertyChanged("ShowEnums");
            }
        }

        public bool ShowRadioButton
        {
            get { return _showRadioButton; }
            set
            {
                _showRadioButton = value;
                if (_showRadioButton)
                {
                    _showTextbox = false;
                    _showEnums = false;
                }
                OnPropertyChanged("ShowTextbox");
                OnPropertyChanged("ShowRadioButton");
                OnPropertyChanged("ShowEnums");
            }
        }

        public bool AddAnother
        {
            get { return _addAnother; }
            set
            {
                _addAnother = value;
                OnPropertyChanged("AddAnother");
            }
        }

        public ObservableCollection<AsPlcItem> PlcItemsList
        {
            get { return _plcItemsList; }
            set
            {
                _plcItemsList = value;
                OnPropertyChanged("PlcItemsList");
            }
        }

        public ObservableCollection<AsCfgItem> CfgItemsList
        {
            get { return _cfgItemsList; }
            set
            {
                _cfgItemsList = value;
                OnPropertyChanged("CfgItemsList");
            }
        }

        public ObservableCollection<AsEvent> EventsList
        {
            get { return _eventsList; }
            set
            {
                _eventsList = value;
                OnPropertyChanged("EventsList");
            }
        }

        public ObservableCollection<SmEventViewModel> EventDataItemsList
        {
            get { return _eventDataItemsList; }
            set
            {
                _eventDataItemsList = value;
                OnPropertyChanged("EventDataItemsList");
            }
        }

        public ObservableCollection<string> ComponentsList
        {
            get { return _componentsList; }
            set
            {
                _componentsList = value;
                OnPropertyChanged("ComponentsList");
            }
        }

        public int SelectedItemIndex
        {
            get { return _selectedItemIndex; }
            set
            {
                _selectedItemIndex = value;
                OnPropertyChanged("SelectedItemIndex");
                // The index is stored and announced first. SetSelectedItem then turns it into an
                // item, clears the typed source values and refilters the source lists.
                SetSelectedItem(_selectedItemIndex);
            }
        }

        public int SelectedSourceIndex
        {
            get { return _selectedSourceIndex; }
            set
            {
                _selectedSourceIndex = value;
                OnPropertyChanged("SelectedSourceIndex");
                // SetSelectedSource acts only for PLC and CFG sources; static text and event data
                // ignore index changes.
                SetSelectedSource(_selectedSourceIndex);
            }
        }

        public ObservableCollection<AsPlcItem> PlcSourceList
        {
            get { return _plcSourceList; }
            set
            {
                _plcSourceList = value;
                OnPropertyChanged("PlcSourceList");
            }
        }

        public ObservableCollection<AsCfgItem> CfgSourceList
        {
            get { return _cfgSourceList; }
            set
            {
                _cfgSourceList = value;
                OnPropertyChanged("CfgSourceList");
            }
        }

        public ObservableCollection<SmEventViewModel> EventSourceList
        {
            get { return _eventSourceList; }
            set
            {
                _eventSourceList = value;
                OnPropertyChanged("EventSourceList");
            }
        }

        public bool ShowSource
        {
            get { return _showSource; }
            set
            {
                _showSource = value;
                OnPropertyChanged("ShowSource");
            }
        }

        public bool ShowCondition
        {
            get { return _showCondition; }
            set
            {
                _showCondition = value;
                OnPropertyChanged("ShowCondition");
            }
        }

        public bool RemoveFromQueue
        {
            get { return _removeFromQueue; }
            set
            {
                _removeFromQueue = value;
                OnPropertyChanged("RemoveFromQueue");
            }
        }

        public bool ShowAddAnother
        {
            get { return _showAddAnother; }
            set
            {
                _showAddAnother = value;
                OnPropertyChanged("ShowAddAnother");
            }
        }

        public bool ConnectionConnected
        {
            get { return _connectionConnected; }
            set
            {
                _connectionConnected = value;
                if (_connectionConnected)
                {
                    // Same exclusive pattern as the other groups. ConnectionState is the value
                    // that OnOk and CreateConnectionTrigger read.
                    ConnectionInitialized = false;
                    ConnectionError = false;
                    ConnectionState = DCS_ConnectionState.Connected;
                }
                OnPropertyChanged("ConnectionConnected");
            }
        }

        public bool ConnectionInitialized
        {
            get { return _connectionInitialized; }
            set
            {
                _connectionInitialized = value;
                if (_connectionInitialized)
                {
                    ConnectionConnected = false;
                    ConnectionError = false;
                    ConnectionState = DCS_ConnectionState.Initialized;
                }
                OnPropertyChanged("ConnectionInitialized");
            }
        }

        public bool ConnectionError
        {
            get { return _connectionError; }
            set
            {
                _connectionError = value;
                if (_connectionError)
                {
                    ConnectionConnected = false;
                    ConnectionInitialized = false;
                    ConnectionState = DCS_ConnectionState.Error;
                }
                OnPropertyChanged("ConnectionError");
            }
        }

        public bool IsDateTime
        {
            get { return _isDateTime; }
            set
            {
                _isDateTime = value;
                if (_isDateTime)
                {
                    IsGuid = false;
                    SystemDataType = AS_SystemDataType.DateTime;
                    // Choosing a system data kind clears Format, so a date format is not carried
                    // over to a Guid or the other way round.
                    Format = String.Empty;
                }
                OnPropertyChanged("IsDateTime");
            }
        }

        public bool IsGuid
        {
            get { return _isGuid; }
            set
            {
                _isGuid = value;
                if (_isGuid)
                {
                    IsDateTime = false;
                    SystemDataType = AS_SystemDataType.Guid;
                    Format = String.Empty;
                }
                OnPropertyChanged("IsGuid");
            }
        }

        public string Format
        {
            get { return _format; }
            set
            {
                _format = value;
                OnPropertyChanged("Format");
                // FormatString is computed from Format, so its notification is raised with every
                // Format change.
                OnPropertyChanged("FormatString");
            }
        }

        /// <summary>
        /// Preview of Format applied to a current value; see GetFormatString.
        /// </summary>
        public string FormatString
        {
            get { return GetFormatString();  }
        }

        public AS_EventTrigger ParentTrigger
        {
            get { return _parentTrigger; }
            set
            {
                _parentTrigger = value;
                // A non-null parent switches to the event data kind. A null parent only clears
                // that flag and leaves no kind chosen. The enable properties are raised again
                // because they depend on ParentTrigger.
                IsEventDataTrigger = _parentTrigger != null;
                OnPropertyChanged("ParentTrigger");
                RaiseEnableTriggers();
            } 
        }

        /// <summary>
        /// The trigger being edited. After OnOk in create mode it holds the trigger just built, or
        /// null for event data.
        /// </summary>
        public AS_Trigger CurrentTrigger { get; set; }

        public DCS_TriggerType CurrentTriggerType { get; set; }

        public DCS_TriggerCondition CurrentCondition { get; set; }

        public DCS_ConnectionState ConnectionState { get; set; }

        public DCS_DataType CurrentDataType { get; set; }

        /// <summary>
        /// CreateSrcData reads this to decide which kind of source data to build.
        /// </summary>
        public DCS_DataObjectType CurrentSourceType { get; set; }

        /// <summary>
        /// The destination: an AsPlcItem, AsCfgItem, AsEvent, component name string or
        /// SmEventFieldViewModel, depending on the trigger kind. SetDataType and the Create methods
        /// test its runtime type.
        /// </summary>
        public object SelectedItem { get; set; }

        /// <summary>
        /// The chosen source: an AsPlcItem, AsCfgItem or SmEventFieldViewModel, or the boxed bool
        /// written by BooleanValue.
        /// </summary>
        public object SelectedSource { get; set; }
        
        public AS_SystemDataType SystemDataType { get; set; }

        public static DCSTriggerViewModel Instance()
        {
            // Creates an instance only when none exists. Because the constructor also stores
            // itself, this returns the latest constructed model.
            return _self ?? (_self = new DCSTriggerViewModel());
        }
        #endregion

        #region Public Methods
        public DCSTriggerViewModel() : base("", Utilities.Utility.GetLanguageCode(), true)
        {
            // Defaults are set through the setters so their side effects run: BooleanValue also
            // sets SelectedSource, IsEQ sets CurrentCondition and ConnectionConnected sets
            // ConnectionState. IsCreate is set before LoadStrings because the caption depends on
            // it.
            _self = this;
            IsCreate = true;
            ShowAddAnother = true;
            SourceValue = String.Empty;
            BooleanValue = true;
            IsEQ = true;
            ConnectionConnected = true;
            AddAnother = false;
            Format = String.Empty;
            DataList = new List<AS_DataTrigger>();
            ShowEnums = false;
            LoadStrings();
            // The OK command stays disabled while CanOk returns false.
            OkCommand = new RelayCommand(p => OnOk(), p => CanOk());
            CancelCommand = new RelayCommand(p => OnCancel());
        }

        /// <summary>
        /// Each enable property delegates to an EnableType method. RaiseEnableTriggers announces
        /// all five again after the kind or parent changes.
        /// </summary>
        public bool EnableTriggerPlc
        {
            get { return EnableTypePlc(); }
        }

        public bool EnableTriggerCfg
        {
            get { return EnableTypeCfg(); }
        }

        public bool EnableTriggerEvent
        {
            get { return EnableTypeEvent(); }
        }

        public bool EnableTriggerEventData
        {
            get { return EnableTypeEventData(); }
        }

        public bool EnableTriggerConnection
        {
            get { return EnableTypeConnection(); }
        }

        /// <summary>
        /// Data triggers collected for the fields of one event, with at most one entry per
        /// destination field name. SetFieldSource fills it, and CheckAndSetPreviousField clears it
        /// when a node of another event is chosen.
        /// </summary>
        public List<AS_DataTrigger> DataList { get; set; }

        public bool RemoveFromQueueSrc
        {
            get { return _removeFromQueueSrc; }
            set
            {
                _removeFromQueueSrc = value;
                OnPropertyChanged("RemoveFromQueueSrc");
            }
        }

        public bool IsNumeral
        {
            get { return _isNumeral; }
            set
            {
                _isNumeral = value;
                OnPropertyChanged("IsNumeral");
            }
        }

        public NumericTextbox.MaskType MaskType
        {
            get { return _maskType; }
            set
            {
                _maskType = value;
                OnPropertyChanged("MaskType");
            }
        }

        public bool ShowEnums
        {
            get { return _showEnums; }
            set
            {
                _showEnums = value;
                if (_showEnums)
                {
                    _showRadioButton = false;
                    _showTextbox = false;
                }
                OnPropertyChanged("ShowTextbox");
                OnPropertyChanged("ShowRadioButton");
                OnPropertyChanged("ShowEnums");
                OnPropertyChanged("EnableSourceData");
            }
        }

        /// <summary>
        /// Static source data can be typed only while no enum list is shown. SetDataType and
        /// UpdateSourceList use this to decide whether system data is allowed.
        /// </summary>
        public bool EnableSourceData
        {
            get { return !ShowEnums; }
        }

        public ObservableCollection<string> EnumsList
        {
            get { return _enumsList; }
            set
            {
                _enumsList = value;
                OnPropertyChanged("EnumsList"); 
            }
        }

        public int SelectedEnum
        {
            get { return _selectedEnum; }
            set
            {
                _selectedEnum = value;
                OnPropertyChanged("SelectedEnum");
            }
        }

        public string Comments
        {
            get { return _comments; }
            set
            {
                _comments = value;
                OnPropertyChanged("Comments");
            }
        }

        /// <summary>
        /// Localized labels filled by LoadStrings.
        /// </summary>
        public string DialogOk { get; set; }

        public string DialogCancel { get; set; }

        public string TriggerType { get; set; }

        public string Condition { get; set; }

        public string ConnectionStateTitle { get; set; }

        public string DestinationData { get; set; }

        public string SourceType { get; set; }

        public string SourceData { get; set; }

        public string RemoveEvents { get; set; }

        public string AddAnotherTitle { get; set; }

        public string StringTitle { get; set; }

        public string FormatTitle { get; set; }

        public string CommentsTitle { get; set; }

        public RelayCommand OkCommand { get; set; }

        public RelayCommand CancelCommand { get; set; }

        public void Initialize(AsSystemSnapshot ent, IEnumerable<AsCfgItem> configItems)
        {
            // ParentTrigger must already be set, since the branch below depends on it. A null
            // argument to either load method keeps the lists from the previous load.
            LoadConfiguration(configItems);
            LoadSystemSnapshot(ent);

            // Managing Event Data Trigger
            if (ParentTrigger != null)
            {
                // Only events with the parent trigger's event name are offered as event data
                // destinations.
                EventDataItemsList.Clear();
                foreach (AsEvent ev in _allEvents)
                {
                    if (ParentTrigger != null && ev.EventName == ParentTrigger.EventName)
                    {
                        EventDataItemsList.Add(new SmEventViewModel(ev, "Trigger", true));
                    }
                }

                // Static text is the default source for event data, and the type stays string
                // until a field is picked.
                IsEventDataTrigger = true;
                IsStaticText = true;
                CurrentDataType = DCS_DataType.String;
                SetShowTextbox();
            }
            else if (IsCreate)
            {
                // default when adding a new trigger
                IsPlcTrigger = true;
                IsEQ = true;
                // With three PLC items, index 0 selects the first one, sets CurrentDataType from
                // its value type and filters the source lists. With no items, -1 clears the
                // selection.
                if (_allPlcItems.Count > 0)
                    SelectedItemIndex = 0;
                else
                    SelectedItemIndex = -1;
                // Static text is the default source, and DateTime is preselected for when the user
                // switches to system data.
                IsStaticText = true;
                IsDateTime = true;
            }
        }

        /// <summary>
        /// Loads the PLC items, events and components so that user can set the trigger.
        /// </summary>
        private void LoadSystemSnapshot(AsSystemSnapshot ent)
        {
            // A null snapshot keeps the lists that are already loaded.
            if (ent == null)
                return;

            // The display lists are cleared first so that a repeated call does not duplicate
            // entries.
            PlcItemsList.Clear();
            PlcSourceList.Clear();
            EventsList.Clear();
            EventSourceList.Clear();
            ComponentsList.Clear();

            // The lists from the snapshot are used directly, not copied, and the display lists
            // are refilled from them.
            _allEvents = ent.Events;
            _allPlcItems = ent.PlcItems;
            _activeComponents = ent.Components;

            foreach (AsPlcItem item in _allPlcItems)
            {
                PlcItemsList.Add(item);
                PlcSourceList.Add(item);
            }

            foreach (AsEvent eventItem in _allEvents)
            {
                EventsList.Add(eventItem);
                // Every event goes into the source list here. Choosing the event data source later
                // rebuilds the list with only the events that have fields.
                EventSourceList.Add(new SmEventViewModel(eventItem, "Trigger", false));
            }

            foreach (string component in _activeComponents)
            {
                ComponentsList.Add(component);
            }
        }

        /// <summary>
        /// Loads the whole CONFIG information so that user can set the trigger.
        /// </summary>
        private void LoadConfiguration(IEnumerable<AsCfgItem> ent)
        {
            // A null sequence keeps the previous items. Otherwise the sequence is enumerated once
            // into _allCfgItems, and the display lists are refilled from that copy.
            if (ent == null) return;
            _allCfgItems.Clear();
            _allCfgItems.AddRange(ent);
            CfgItemsList.Clear();
            CfgSourceList.Clear();
            foreach (AsCfgItem item in _allCfgItems)
            {
                CfgItemsList.Add(item);
                CfgSourceList.Add(item);
            }
        }

        /// <summary>
        /// Loads the trigger currently selected.
        /// </summary>
        public void LoadTrigger(AS_Trigger trigger)
        {
            // This must follow Initialize, because each Initialize method searches the full lists
            // that Initialize loaded. A null trigger changes nothing.
            if (trigger == null)
                return;

            // The caption switches to the edit text regardless of IsCreate.
            Caption = StringsHelper.LoadLocalizedString("DCS_EditTrigger", CurrentCulture);
            CurrentTrigger = trigger;

            // Set the comments
            Comments = CurrentTrigger.Comments;

            // PLC, CFG and event data triggers are data triggers; InitializeDataTrigger tells them
            // apart by the parent trigger and the destination object type.
            switch (trigger.TriggerType)
            {
                case DCS_TriggerType.DATA:
                    InitializeDataTrigger(trigger as AS_DataTrigger);
                    break;
                case DCS_TriggerType.Event:
                    // The kind flag is set before the detail method, so its SelectedItemIndex
                    // reset happens first and does not wipe the loaded selection.
                    IsEventTrigger = true;
                    InitializeEventTrigger(trigger as AS_EventTrigger);
                    break;
                case DCS_TriggerType.Connection:
                    IsConnectionTrigger = true;
                    InitializeConnectionTrigger(trigger as AS_ConnectionTrigger);
                    break;
            }
            // The enable properties depend on the kind chosen above.
            RaiseEnableTriggers();
        }
        #endregion

        #region Private Methods

        private void LoadStrings()
        {
            // Without a culture no labels are loaded. Caption is assigned below but is not
            // announced here.
            if (CurrentCulture == null)
                return;

            Caption = IsCreate
                          ? StringsHelper.LoadLocalizedString("DCS_CreateTrigger", CurrentCulture)
                          : StringsHelper.LoadLocalizedString("DCS_EditTrigger", CurrentCulture);
            DialogOk = StringsHelper.LoadLocalizedString("DCS_Ok", CurrentCulture);
            DialogCancel = StringsHelper.LoadLocalizedString("DCS_Cancel", CurrentCulture);
            TriggerType = StringsHelper.LoadLocalizedString("DCS_TriggerType", CurrentCulture);
            Condition = StringsHelper.LoadLocalizedString("DCS_Condition", CurrentCulture);
            ConnectionStateTitle = StringsHelper.LoadLocalizedString("DCS_ConnectionState", CurrentCulture);
            DestinationData = StringsHelper.LoadLocalizedString("DCS_DestinationData", CurrentCulture);
            SourceType = StringsHelper.LoadLocalizedString("DCS_SourceType", CurrentCulture);
            SourceData = StringsHelper.LoadLocalizedString("DCS_SourceData", CurrentCulture);
            RemoveEvents = StringsHelper.LoadLocalizedString("DCS_RemoveEvents", CurrentCulture);
            AddAnotherTitle = StringsHelper.LoadLocalizedString("DCS_AddAnother", CurrentCulture);
            StringTitle = StringsHelper.LoadLocalizedString("DCS_String", CurrentCulture);
            FormatTitle = StringsHelper.LoadLocalizedString("DCS_Format", CurrentCulture);
            CommentsTitle = StringsHelper.LoadLocalizedString("DCS_Comments", CurrentCulture);

            OnPropertyChanged("DialogOk");
            OnPropertyChanged("DialogCancel");
            OnPropertyChanged("TriggerType");
            OnPropertyChanged("Condition");
            OnPropertyChanged("ConnectionStateTitle");
            OnPropertyChanged("DestinationData");
            OnPropertyChanged("SourceType");
            OnPropertyChanged("SourceData");
            OnPropertyChanged("RemoveEvents");
            OnPropertyChanged("AddAnotherTitle");
            OnPropertyChanged("StringTitle");
            OnPropertyChanged("FormatTitle");
            OnPropertyChanged("CommentsTitle");
        }

        /// <summary>
        /// The type radios are enabled by IsCreate, ParentTrigger and the loaded type, which the
        /// caller sets after the view has bound them.
        /// </summary>
        private void RaiseEnableTriggers()
        {
            OnPropertyChanged("EnableTriggerPlc");
            OnPropertyChanged("EnableTriggerCfg");
            OnPropertyChanged("EnableTriggerEvent");
            OnPropertyChanged("EnableTriggerEventData");
            OnPropertyChanged("EnableTriggerConnection");
        }

        private bool EnableTypePlc()
        {
            // While creating a plain trigger, every kind is selectable. When editing, or when a
            // parent trigger is set, only the kind already chosen is enabled; for example, editing
            // a CFG trigger enables only the CFG radio.
            if (IsCreate && ParentTrigger == null)
                return true;
            return IsPlcTrigger;
        }

        private bool EnableTypeCfg()
        {
            if (IsCreate && ParentTrigger == null)
                return true;
            return IsCfgTrigger;
        }

        private bool EnableTypeEvent()
        {
            if (IsCreate && ParentTrigger == null)
                return true;
            return IsEventTrigger;
        }

        private bool EnableTypeEventData()
        {
            // The event data kind is selectable only with a parent event trigger, in both create
            // and edit mode.
            return ParentTrigger != null;
        }

        private bool EnableTypeConnection()
        {
            if (IsCreate && ParentTrigger == null)
                return true;
            return IsConnectionTrigger;
        }

        private void SetCondition(DCS_TriggerCondition condition)
        {
            // A condition not listed here leaves the flags and CurrentCondition unchanged.
            switch (condition)
            {
                case DCS_TriggerCondition.Equal:
                    IsEQ = true;
                    break;
                case DCS_TriggerCondition.NotEqual:
                    IsNOTEQ = true;
                    break;
                case DCS_TriggerCondition.GreaterThan:
                    IsGT = true;
                    break;
                case DCS_TriggerCondition.LessThan:
                    IsLT = true;
                    break;
                case DCS_TriggerCondition.GreaterThanOrEqual:
                    IsGTE = true;
                    break;
                case DCS_TriggerCondition.LessThanOrEqual:
                    IsLTE = true;
                    break;
            }
        }

        private void InitializeDataTrigger(AS_DataTrigger trigger)
        {
            // A trigger without destination data is ignored.
            if (trigger == null || trigger.DestData == null)
                return;

            // Managing Event Data Trigger
            if (ParentTrigger != null)
            {
                InitializeEventDataTrigger(trigger);
            }
            else
            {
                // Destination object types other than PLC and CFG set no kind and load nothing.
                switch (trigger.DestData.ObjectType)
                {
                    case DCS_DataObjectType.PLC:
                        IsPlcTrigger = true;
                        InitializePlcTrigger(trigger);
                        break;
                    case DCS_DataObjectType.CFG:
                        IsCfgTrigger = true;
                        InitializeCfgTrigger(trigger);
                        break;
                }
            }
        }

        private void InitializePlcTrigger(AS_DataTrigger trigger)
        {
            if (trigger == null)
                return;

            // The PLC and CFG loaders run in the same order: condition, destination, data type,
            // then source. The source comes last because the source lists are filtered by the
            // destination's data type.
            SetCondition(trigger.Condition);
            AS_Data data = trigger.DestData;

            // The destination list is narrowed to the one stored item, so the destination cannot
            // be changed while editing. If no item has the stored name, the list stays empty and
            // nothing is selected.
            PlcItemsList.Clear();
            foreach (AsPlcItem item in _allPlcItems)
            {
                if (item.Name == data.Name)
                {
                    PlcItemsList.Add(item);
                    // Index 0 runs SetSelectedItem(0), which also clears the typed source values,
                    // so InitializeSrcData must fill SourceValue afterwards.
                    SelectedItemIndex = 0;
                    SelectedItem = PlcItemsList[0];
                    break;
                }
            }

            SetDataType();
            InitializeSrcData(trigger.SrcData);
        }

        private void InitializeSrcData(AS_Data data)
        {
            // Restores the source controls from stored source data. The object type picks the
            // source kind flag, and then the stored name is looked up in the refreshed list. Null
            // data changes nothing.
            if (data == null)
                return;

            // if the data is "from" PLC item.
            if (data.ObjectType == DCS_DataObjectType.PLC)
            {
                // Setting the flag first rebuilds PlcSourceList filtered by CurrentDataType, so
                // the search finds only items of the destination's type. For example, a stored
                // item at position 2 of the filtered list gives SelectedSourceIndex 2.
                IsPlcItem = true;
                AsPlcItem item = PlcSourceList.FirstOrDefault(p => p.Name == data.Name);
                if (item != null)
                {
                    SelectedSourceIndex = PlcSourceList.IndexOf(item);
                    SelectedSource = item;
                }
                else
                {
                    // With no match, nothing is selected and CanOk refuses until the user picks a
                    // source.
                    SelectedSourceIndex = -1;
                    SelectedSource = null;
                }
            }
            // if the data is "from" CONFIG item.
            else if (data.ObjectType == DCS_DataObjectType.CFG)
            {
                IsCfgItem = true;
                // Same lookup as for PLC, against the CFG list just rebuilt for the destination
                // type.
                AsCfgItem item = CfgSourceList.FirstOrDefault(c => c.Name == data.Name);
                if (item != null)
                {
                    SelectedSourceIndex = CfgSourceList.IndexOf(item);
                    SelectedSource = item;
                }
                else
                {
                    SelectedSourceIndex = -1;
                    SelectedSource = null;
                }
            }
            // if the data is "from" Event item.
            else if (data.ObjectType == DCS_DataObjectType.Event)
            {
                IsEventData = true;
                AS_Event evData = data as AS_Event;
                if (evData != null)
                {
                    RemoveFromQueueSrc = evData.RemoveFromQueue;
                    // Only the first entry of the stored event's data list names the source field.
                    List<AS_Data> dataList = evData.DataList;
                    SmEventViewModel evItem = EventSourceList.FirstOrDefault(item => item.Name == evData.Name);
                    if (evItem != null && dataList != null)
                    {
                        // Expanding loads the fields, which the tree holds only from then on.
                        evItem.IsExpanded = true;
                        foreach (var treeViewModelBase in evItem.Children)
                        {
                            // Children that are not field nodes are skipped.
                            SmEventFieldViewModel evFieldItem = treeViewModelBase as SmEventFieldViewModel;
                            if (evFieldItem != null && evFieldItem.FieldName == dataList[0].Name)
                            {
                                SelectedSource = evFieldItem;
                                // Returning here skips the reset below. Any miss on the event, its
                                // data list or the field name ends with SelectedSource set to
                                // null.
                                return;
                            }
                        }
                    }
                }
                SelectedSource = null;
            }
            else if (data.ObjectType == DCS_DataObjectType.System)
            {
                IsSystemData = true;

                var sysData = data as AS_SystemData;
                switch (sysData.SystemType)
                {
                    case AS_SystemDataType.DateTime:
                        IsDateTime = true;
                        break;

                    case AS_SystemDataType.Guid:
                        IsGuid = true;
                        break;
                }
                // Format is restored after the kind flag, because IsDateTime and IsGuid clear
                // Format.
                Format = sysData.Format;
            }
            else
            {
                try
                {
                    // Only a boolean stored as true gives true. Other types, or an exception while
                    // reading the data, give false.
                    BooleanValue = data.Type == DCS_DataType.Boolean && data.BoolData;
                }
                catch (Exception)
                {
                    BooleanValue = false;
                }

                // The stored text goes to the textbox, and IsStaticText then picks which control
                // is visible.
                SourceValue = data.StrData;
                IsStaticText = true;
                IsCfgItem = false;
                IsPlcItem = false;
                IsEventData = false;
                IsSystemData = false;

                CurrentSourceType = DCS_DataObjectType.Text;
                SetShowTextbox();
            }
        }

        private void InitializeCfgTrigger(AS_DataTrigger trigger)
        {
            if (trigger == null)
                return;

            SetCondition(trigger.Condition);
            AS_Data data = trigger.DestData;

            // Like the PLC loader, the CFG destination list is narrowed to the stored item, or
            // left empty when none matches.
            CfgItemsList.Clear();
            foreach (AsCfgItem item in _allCfgItems)
            {
                if (item.Name == data.Name)
                {
                    CfgItemsList.Add(item);
                    SelectedItemIndex = 0;
                    SelectedItem = CfgItemsList[0];
                    break;
                }
            }

            SetDataType();
            InitializeSrcData(trigger.SrcData);
        }

        private void InitializeEventTrigger(AS_EventTrigger trigger)
        {
            // Event triggers restore the condition, RemoveFromQueue and the event. A trigger
            // without an event is ignored.
            if (trigger == null || trigger.Event == null)
                return;

            SetCondition(trigger.Condition);
            // RemoveFromQueue comes from the stored event.
            RemoveFromQueue = trigger.Event.RemoveFromQueue;

            // SelectedItem is set directly here rather than through SelectedItemIndex, so
            // SetSelectedItem(int) is not run for the event.
            EventsList.Clear();
            foreach (AsEvent item in _allEvents)
            {
                if (item.EventName == trigger.Event.Name)
                {
                    EventsList.Add(item);
                    SelectedItem = EventsList[0];
                    break;
                }
            }

            InitializeSrcData(trigger.SrcData);
        }

        private void InitializeEventDataTrigger(AS_DataTrigger trigger)
        {
            // Rebuilds the tree for the parent's event with only the stored destination field,
            // selects that field and restores the source. Enum sources are restored as an index
            // instead.
            if (trigger == null || trigger.DestData == null || ParentTrigger == null)
                return;

            SetCondition(trigger.Condition);
            // Event data triggers take RemoveFromQueue from the parent event trigger.
            RemoveFromQueue = ParentTrigger.RemoveFromQueue;

            bool dataSourceIsEnum = false;

            EventDataItemsList.Clear();
            foreach (AsEvent item in _allEvents)
            {
                if (item.EventName == ParentTrigger.EventName)
                {
                    // The tree is built from a new event that holds only the stored field, so only
                    // that field can be edited.
                    var ev = new AsEvent {EventName = item.EventName};
                    var knownAs = trigger.DestData.Name;
                    // Stored names may have leading or trailing slashes or spaces; for example,
                    // "/Speed " is matched as "Speed".
                    knownAs = knownAs.Trim(new[]{'/', ' '});
                    var ef = item.FieldsList.FirstOrDefault(f => f.FieldName == knownAs);
                    if (ef != null)
                    {
                        ev.FieldsList.Add(ef);

                        if (ef.FieldType == "enum")
                        {
                            dataSourceIsEnum = true;
                            // -1 when the stored text is not one of the enum values. OnOk then
                            // keeps the stored source unchanged.
                            SelectedEnum = ef.Enums.FindIndex(e => e == trigger.SrcData.StrData);
                        }
                    }

                    var eventItem = new SmEventViewModel(ev, "Trigger", true);
                    EventDataItemsList.Add(eventItem);
                    // Expanding loads the children, and the first child is the single field added
                    // above. SetSelectedItem leaves SelectedEnum alone in edit mode, so the index
                    // set above survives.
                    eventItem.IsExpanded = true;

                    if (eventItem.Children.Count > 0)
                    {
                        var fieldVmObj = eventItem.Children[0] as SmEventFieldViewModel;
                        SetSelectedItem(fieldVmObj);
                    }

                    break;
                }
            }

            // Non-enum sources are restored through the usual path.
            if (!dataSourceIsEnum)
                InitializeSrcData(trigger.SrcData);
        }

        private void SetConnectionState(DCS_ConnectionState state)
        {
            // ConnectionState is set first, so a state without a matching flag is still recorded.
            // The flag setters set it again and clear the other two flags.
            ConnectionState = state;
            switch (state)
            {
                case DCS_ConnectionState.Connected:
                    ConnectionConnected = true;
                    break;

                case DCS_ConnectionState.Initialized:
                    ConnectionInitialized = true;
                    break;

                case DCS_ConnectionState.Error:
                    ConnectionError = true;
                    break;
            }
        }

        private void InitializeConnectionTrigger(AS_ConnectionTrigger trigger)
        {
            if (trigger == null)
                return;

            // LoadTrigger has already set IsConnectionTrigger, so SetSelectedItem(0) below
            // resolves the index against ComponentsList.
            SetConnectionState(trigger.RequiredState);
            string connection = trigger.ConnectionName;

            // The component list is narrowed to the stored connection, or left empty when that
            // component is not active.
            ComponentsList.Clear();
            foreach (var compName in _activeComponents)
            {
                if (compName == connection)
                {
                    ComponentsList.Add(compName);
                    SelectedItemIndex = 0;
                    SelectedItem = ComponentsList[0];
                    break;
                }
            }
        }

        private void PopulateFieldSource(SmEventFieldViewModel item)
        {
            // Restores the condition and source saved in DataList for a field the user visits
            // again. A field with no saved entry keeps the current values, and entries without
            // source data are skipped.
            if (item == null || item.CurrentField == null) return;
            foreach(AS_DataTrigger data in DataList)
            {
                if (data.DestData.Name == item.FieldName && data.SrcData != null)
                {
                    // Set through the IsEQ-style flags, so the condition radio buttons show the
                    // stored condition.
                    SetCondition(data.Condition);
                    if (item.CurrentField.FieldType == "enum")
                    {
                        // Enum sources come back as an index into the field's enum values, or -1
                        // when the saved text is not among them.
                        SelectedEnum = item.CurrentField.Enums.FindIndex(e => e == data.SrcData.StrData);
                    }
                    else
                    {
                        InitializeSrcData(data.SrcData);    
                    }
                }
            }
        }

        /// <summary>
        /// Set the SelectedItem according to the item type.
        /// The item is a SmEventFieldViewModel.
        /// </summary>
        public void SetSelectedItem(EventTreeViewModelBase item)
        {

            // The previous field's settings are saved before SelectedItem changes, because
            // CheckAndSetPreviousField reads the current SelectedItem, condition and source
            // values.
            CheckAndSetPreviousField(item, SelectedItem as SmEventFieldViewModel);

            if (item is SmEventFieldViewModel)
            {
                var field = item as SmEventFieldViewModel;
                
                // Only fields without subfields can be destinations. A field with a parent object,
                // a field with subfields, or an event node hides condition and source and clears
                // the selection.
                if (field!= null && field.CurrentField != null && field.CurrentField.Fields.Count == 0)
                {
                    if (field.CurrentField.ParentObject == null)
                    {
                        SelectedItem = item;
                        CurrentDataType = Utilities.Utility.StringToDcsDataType(field.CurrentField.FieldType);
                        if (field.CurrentField.FieldType == "enum")
                        {
                            // Enum fields use a static source with an enum picker. In create mode
                            // the first value is preselected; in edit mode SelectedEnum keeps the
                            // loaded index.
                            IsStaticText = true;
                            ShowEnums = true;
                            EnumsList.Clear();
                            foreach (string s in field.CurrentField.Enums)
                            {
                                EnumsList.Add(s);
                            }
                            if(EnumsList.Count > 0 && IsCreate)
                                SelectedEnum = 0;
                        }
                        else
                        {
                            ShowEnums = false; 
                            EnumsList.Clear();
                        }
                        ShowCondition = true;
                        ShowSource = true;
                        // UpdateSourceList refilters the source lists for the new type before
                        // PopulateFieldSource restores any saved source.
                        UpdateSourceList();
                        PopulateFieldSource(field);
                    }
                    else
                    {
                        // Nested fields can be browsed in the tree but cannot be destinations.
                        CurrentDataType = DCS_DataType.String;
                        ShowCondition = false;
                        ShowSource = false;
                        SelectedItem = null;
                    }
                }
                else
                {
                    CurrentDataType = DCS_DataType.String;
                    ShowCondition = false;
                    ShowSource = false;
                    SelectedItem = null;
                }
            }
            else
            {
                SelectedItem = null;
            }
        }

        private void CheckAndSetPreviousField(EventTreeViewModelBase current, SmEventFieldViewModel previous)
        {
            // Compares the event names of the newly chosen node and the previously selected field.
            // Moving from field A to field B of event X saves A's condition and source in
            // DataList. Moving to a node of event Y clears DataList, whose entries belong to X.
            // Nothing happens when either side is null, as on the first selection.
            if (current == null || previous == null)
                return;
            string currentEvent = string.Empty;
            if (current is SmEventViewModel)
            {
                var smTree = current as SmEventViewModel;
                currentEvent = smTree.CurrentEvent.EventName;
            }
            else if (current is SmEventFieldViewModel)
            {
                var fieldTree = current as SmEventFieldViewModel;
                var eventTree = fieldTree.Parent as SmEventViewModel;
                if(eventTree != null && eventTree.CurrentEvent != null)
                {
                    currentEvent = eventTree.CurrentEvent.EventName;
                }
            }

            string previousEvent = string.Empty;
            var previousEventTree = previous.Parent as SmEventViewModel;
            if (previousEventTree != null && previousEventTree.CurrentEvent != null)
            {
                previousEvent = previousEventTree.CurrentEvent.EventName;
            }

            if (currentEvent != previousEvent)
            {
                DataList.Clear();
            }
            else
            {
                SetFieldSource(previous);
            }
        }

        private void SetFieldSource(SmEventFieldViewModel field)
        {
            // Records the current condition and source for a field as one AS_DataTrigger in
            // DataList.
            if (field == null || field.CurrentField == null)
                return;

            // if the field is of type "TABLE" or belongs to a parent field, it's not required to set any trigger
            // on this field; nor on an enum field with no value chosen
            if(field.CurrentField.FieldType.ToUpper() == "TABLE" || field.ParentViewModel != null ||
               (field.CurrentField.FieldType == "enum" && SelectedEnum == -1))
                return;

            
            // The destination carries only the field name and a zero value of the field's type;
            // see CreateFieldData.
            AS_Data destData = CreateFieldData(field.CurrentField);
            // Enum fields take the enum text at SelectedEnum.
            AS_Data srcData = field.CurrentField.FieldType == "enum" ? new AS_Data(field.CurrentField.Enums[SelectedEnum]) : CreateSrcData();

            var dataTrigger = new AS_DataTrigger(destData, srcData, CurrentCondition);


            // An existing entry for the same field is replaced in place to keep the list order.
            // For example, saving field B again when DataList is [A, B, C] replaces position 1.
            int index = DataList.FindIndex(d => d.DestData.Name == field.FieldName);
            if (index != -1)
            {
                DataList.RemoveAt(index);
                DataList.Insert(index, dataTrigger);
            }
            else
            {
                DataList.Add(dataTrigger);
            }

            // Clears the typed value, format and enum choice so the next field starts empty.
            // SetSelectedItem refills EnumsList for an enum field.
            CleanUp();
        }

        /// <summary>
        /// Set the SelectedSource when the item is an event field.
        /// </summary>
        public void SetSelectedSource(EventTreeViewModelBase item)
        {
            // Only a field node can be an event source. Choosing an event node clears the source,
            // and CanOk then refuses for an event data source.
            if (item is SmEventFieldViewModel)
            {
                SelectedSource = item;
            }
            else
            {
                SelectedSource = null;
            }
        }

        private void SetDataType()
        {
            // Derives CurrentDataType from the destination and picks the numeric mask. A component
            // name or event field leaves CurrentDataType as it was; for example, a PLC item whose
            // value type maps to Double gives IsNumeral true and the Decimal mask.
            if (SelectedItem == null) return;
            if (SelectedItem is AsPlcItem)
            {
                var item = SelectedItem as AsPlcItem;
                CurrentDataType = Utilities.Utility.StringToDcsDataType(item.ValueType);
            }
            else if (SelectedItem is AsCfgItem)
            {
                var item = SelectedItem as AsCfgItem;
                CurrentDataType = Utilities.Utility.StringToDcsDataType(item.ValueType);
            }
            else if (SelectedItem is AsEvent)
            {
                CurrentDataType = DCS_DataType.String;
            }

            if (CurrentDataType == DCS_DataType.Integer)
            {
                IsNumeral = true;
                MaskType = NumericTextbox.MaskType.Integer;
            }
            else if (CurrentDataType == DCS_DataType.Double)
            {
                IsNumeral = true;
                MaskType = NumericTextbox.MaskType.Decimal;
            }
            else
            {
                IsNumeral = false;
                MaskType = NumericTextbox.MaskType.Any;
            }

            // System data sources produce text, so they are allowed only for string destinations
            // without an enum picker.
            EnableSystemData = CurrentDataType == DCS_DataType.String && EnableSourceData;
        }

        private void SetShowTextbox()
        {
            // Without a destination, the visible controls stay as they are.
            if (SelectedItem == null) return;
            if (SelectedItem is SmEventFieldViewModel)
            {
                var field = SelectedItem as SmEventFieldViewModel;
                if (field.CurrentField.FieldType == "enum")
                {
                    ShowEnums = true;
                    EnumsList.Clear();
                    foreach (string s in field.CurrentField.Enums)
                    {
                        EnumsList.Add(s);
                    }
                    if (EnumsList.Count > 0 && IsCreate)
                        SelectedEnum = 0;

                    // The enum list replaces the textbox and radio buttons, so the type check
                    // below is skipped.
                    return;
                }
            }
            if (CurrentDataType == DCS_DataType.Boolean)
            {
                // The radio setter already hides the textbox; setting ShowTextbox to false
                // afterwards only raises notifications.
                ShowRadioButton = true;
                ShowTextbox = false;
            }
            else
            {
                ShowRadioButton = false;
                ShowTextbox = true;
            }
        }

        private void SetSelectedItem(int index)
        {
            // Ignore this setter for Event Data Trigger
            if (IsEventDataTrigger)
                return;

            // Maps a list index to the destination for the current kind by counting through the
            // bound list; for example, index 2 of [a, b, c] selects c. -1 clears the selection,
            // and typed source values are cleared on every call.
            if (index == -1)
                SelectedItem = null;

            CleanUp();
            int ctr;

            if (IsPlcTrigger)
            {
                ctr = 0;
                foreach (AsPlcItem item in PlcItemsList)
                {
                    if (ctr == index)
                    {
                        SelectedItem = item;
                        break;
                    }
                    ctr++;
                }
            }
            else if (IsCfgTrigger)
            {
                ctr = 0;
                foreach (AsCfgItem item in CfgItemsList)
                {
                    if (ctr == index)
                    {
                        SelectedItem = item;
                        break;
                    }
                    ctr++;
                }
            }
            else if (IsEventTrigger)
            {
                ctr = 0;
                foreach (AsEvent item in EventsList)
                {
                    if (ctr == index)
                    {
                        SelectedItem = item;
                        break;
                    }
                    ctr++;
                }
            }
            else if (IsConnectionTrigger)
            {
                ctr = 0;
                foreach (string comp in ComponentsList)
                {
                    if (ctr == index)
                    {
                        SelectedItem = comp;
                        break;
                    }
                    ctr++;
                }
            }

            // The new destination's type then drives the data type, the mask and the source list
            // filtering.
            SetDataType();
            UpdateSourceList();
        }

        private void SetSelectedSource(int index)
        {
            // Ignore this setter for Static Source and Event Source
            if (IsStaticText || IsEventData)
                return;

            // Maps an index in the PLC or CFG source list to SelectedSource, counting like
            // SetSelectedItem. -1 clears the source.
            if (index == -1)
                SelectedSource = null;
            
            int ctr;
            if (IsPlcItem)
            {
                ctr = 0;
                foreach (AsPlcItem item in PlcSourceList)
                {
                    if (ctr == index)
                    {
                        SelectedSource = item;
                        break;
                    }
                    ctr++;
                }
            }
            else if (IsCfgItem)
            {
                ctr = 0;
                foreach (AsCfgItem item in CfgSourceList)
                {
                    if (ctr == index)
                    {
                        SelectedSource = item;
                        break;
                    }
                    ctr++;
                }
            }
        }

        private AS_Data GetSourceValue(string data)
        {
            // Parses typed static text into AS_Data of CurrentDataType. Empty text gives a
            // default: true for Boolean, 0.0 for Double, 0 for Integer, and an empty string
            // otherwise, including Character. Character keeps only the first letter, so "abc"
            // gives 'a'. A parse failure, such as "12.5" for an Integer destination, gives empty
            // string data instead of an exception.
            try
            {
                switch (CurrentDataType)
                {
                    case DCS_DataType.Boolean:
                        if (String.IsNullOrEmpty(data))
                            return new AS_Data(true);
                        return new AS_Data(Convert.ToBoolean(data));
                    case DCS_DataType.Character:
                        if (String.IsNullOrEmpty(data))
                            return new AS_Data("");
                        return new AS_Data(Convert.ToChar(data.Substring(0, 1)));
                    case DCS_DataType.Double:
                        if (String.IsNullOrEmpty(data))
                            return new AS_Data(0.0);
                        return new AS_Data(Convert.ToDouble(data));
                    case DCS_DataType.Integer:
                        if (String.IsNullOrEmpty(data))
                            return new AS_Data(0L);
                        return new AS_Data(Convert.ToInt64(data));
                    default:
                        if (String.IsNullOrEmpty(data))
                            return new AS_Data("");
                        return new AS_Data(data);
                }
            }
            catch (Exception)
            {
                return new AS_Data("");
            }
        }

        private void UpdateSourceList()
        {
            // Refreshes whichever source kind is active so that it matches the current destination
            // type; static text only updates which control is visible.
            if (IsCfgItem)
                UpdateCfgSourceList();
            else if (IsPlcItem)
                UpdatePlcSourceList();
            else if (IsStaticText)
                SetShowTextbox();

            // If the new type disallows system data while it is chosen, the flag is cleared and no
            // source kind remains chosen, so OK stays disabled for data triggers until the user
            // picks one.
            EnableSystemData = CurrentDataType == DCS_DataType.String && EnableSourceData;
            if (IsSystemData && EnableSystemData == false)
                IsSystemData = false;
        }

        private void UpdatePlcSourceList()
        {
            // For example, an Integer destination lists only items whose value type maps to
            // Integer; when nothing matches, the list is empty.
            PlcSourceList.Clear();
            foreach (AsPlcItem item in _allPlcItems)
            {
                var dataType = Utilities.Utility.StringToDcsDataType(item.ValueType);
                if (dataType == CurrentDataType)
                {
                    PlcSourceList.Add(item);
                }
            }
        }

        private void UpdateCfgSourceList()
        {
            CfgSourceList.Clear();
            foreach (AsCfgItem item in _allCfgItems)
            {
                var dataType = Utilities.Utility.StringToDcsDataType(item.ValueType);
                if (dataType == CurrentDataType)
                {
                    CfgSourceList.Add(item);
                }
            }
        }

        private void UpdateEventDataSourceList()
        {
            EventSourceList.Clear();
            foreach (AsEvent evt in _allEvents)
            {
                if (evt != null && evt.FieldsList != null && evt.FieldsList.Count > 0)
                {
                    EventSourceList.Add(new SmEventViewModel(evt, "Trigger", false));
                }
            }
        }

        private void CleanUp()
        {
            // Resets the typed source state. A SelectedEnum of -1 means no enum value is chosen.
            SourceValue = String.Empty;
            Format = String.Empty;
            EnumsList.Clear();
            SelectedEnum = -1;
        }

        private bool CanOk()
        {
            // Modification of Event does not require selecting SelectedItem
            if (IsEventTrigger && !IsCreate)
                return true;

            // A connection trigger needs only a chosen component. Without one it falls through to
            // the check below, where a null SelectedItem returns false.
            if (IsConnectionTrigger && SelectedItem != null)
                    return true;

            // The other kinds need both a destination and one of the source kinds chosen; a cfg,
            // PLC or event source also needs its item.
            bool sourceOk = IsStaticText || (IsCfgItem && SelectedSource is AsCfgItem) || (IsPlcItem && SelectedSource is AsPlcItem) ||
                            (IsEventData && SelectedSource is SmEventFieldViewModel) || IsSystemData;
            // A data or event trigger needs a destination as well as a usable source.
            if (SelectedItem != null)
                    return sourceOk;

            return false;
        }

        private void OnOk()
        {
            // Nothing happens without a destination. In edit mode the existing trigger object is
            // changed in place and posted with message 511. In create mode a new trigger is built
            // for the chosen kind and posted with ADD_STM_TRIGGER_REQ.
            if (SelectedItem == null)
                return;
            if (IsCreate == false && CurrentTrigger != null)
            {
                // Setting the comments...
                CurrentTrigger.Comments = Comments;
                if (CurrentTrigger is AS_ConnectionTrigger)
                {
                    var connTrigger = CurrentTrigger as AS_ConnectionTrigger;
                    // The component itself is kept in edit mode; only the state, the condition and
                    // the comments are written.
                    connTrigger.RequiredState = ConnectionState;
                    connTrigger.Condition = CurrentCondition;
                    PostMediatorMessage(511, connTrigger);
                }
                else if (CurrentTrigger is AS_EventTrigger)
                {
                    var evTrigger = CurrentTrigger as AS_EventTrigger;
                    // For an event trigger, only RemoveFromQueue and the comments are written.
                    evTrigger.RemoveFromQueue = RemoveFromQueue;

                    PostMediatorMessage(511, evTrigger);
                }
                else
                {
                    CurrentTrigger.Condition = CurrentCondition;
                    if (IsEventDataTrigger)
                    {
                        var newSelected = SelectedItem as SmEventFieldViewModel;
                        if (newSelected != null && newSelected.CurrentField != null)
                        {
                            if (newSelected.CurrentField.FieldType == "enum")
                            {
                                // An enum without values, or without a choice, keeps the stored
                                // source.
                                if (newSelected.CurrentField.Enums.Count > 0 && SelectedEnum != -1)
                                {
                                    CurrentTrigger.SrcData = new AS_Data(newSelected.CurrentField.Enums[SelectedEnum]);
                                }
                            }
                            else
                            {
                                CurrentTrigger.SrcData = CreateSrcData();
                            }
                        }
                    }
                    else
                    {
                        // The destination is not rebuilt in edit mode; only the condition, source
                        // and comments change.
                        CurrentTrigger.SrcData = CreateSrcData();
                    }
                    PostMediatorMessage(511, CurrentTrigger);
                }
            }
            else
            {
                if (SelectedItem is SmEventFieldViewModel)
                {
                    // The field on display is saved first, because CheckAndSetPreviousField saves
                    // a field only when the user leaves it.
                    SetFieldSource(SelectedItem as SmEventFieldViewModel);
                }
                if (IsPlcTrigger)
                {
                    CurrentTrigger = CreatePlcTrigger();
                }
                else if (IsCfgTrigger)
                {
                    CurrentTrigger = CreateCfgTrigger();
                }
                else if (IsEventTrigger)
                {
                    CurrentTrigger = CreateEventTrigger();
                }
                else if (IsEventDataTrigger)
                {
                    // Each event data entry goes to the canvas with its own 510, which adds it to
                    // ParentTrigger.DataList; the closing 510 is posted with a null trigger.
                    CreateEventDataTrigger();
                    CurrentTrigger = null;
                }
                else if (IsConnectionTrigger)
                {
                    CurrentTrigger = CreateConnectionTrigger();
                }

                if (CurrentTrigger != null)
                    CurrentTrigger.Comments = Comments;

                // This is posted even when the builder returned null, for example when
                // SelectedItem is not of the type that the kind expects.
                PostMediatorMessage(DCSMediatorMessageDefs.ADD_STM_TRIGGER_REQ, CurrentTrigger);
            }
            CleanUp();
            // With "add another" the dialog stays open, so the collected field conditions are
            // cleared for the next trigger.
            if (AddAnother)
                DataList.Clear();
            // Equivalent to !IsCreate || !AddAnother, so only create mode with "add another" keeps
            // the dialog open.
            if ((IsCreate && !AddAnother) || !IsCreate)
            {
                // close the dialog
                Accept();
            }
        }

        private void OnCancel()
        {
            Cancel();
        }

        private AS_Data CreateSrcData()
        {
            AS_Data data = null;

            // Builds source data for the chosen source kind. An unlisted kind, or a missing
            // selection of the right type, gives null.
            switch (CurrentSourceType)
            {
                case DCS_DataObjectType.Text:
                    // Boolean destinations use the radio choice, and every other type parses the
                    // typed text.
                    data = ShowRadioButton ? new AS_Data(BooleanValue) : GetSourceValue(SourceValue); 
                    break;
                case DCS_DataObjectType.CFG:
                    // Null when SelectedSource is not a configuration item, because CreateCfgData
                    // returns null for null.
                    AsCfgItem itemCfg = SelectedSource as AsCfgItem;
                    data = CreateCfgData(itemCfg);
                    break;
                case DCS_DataObjectType.PLC:
                    AsPlcItem itemPlc = SelectedSource as AsPlcItem;
                    data = CreatePlcData(itemPlc);
                    break;
                case DCS_DataObjectType.Event:
                    // An event source names the event and one field; the field data carries only
                    // its name.
                    var itemEvent = SelectedSource as SmEventFieldViewModel;
                    if (itemEvent != null)
                    {
                        var parentEvent = itemEvent.Parent as SmEventViewModel;
                        if (parentEvent != null && parentEvent.CurrentEvent != null)
                        {
                            var fieldData = new AS_Data
                                            {
                                                Name =
                                                    itemEvent.
                                                        FieldName
                                            };
                            data = new AS_Event(parentEvent.CurrentEvent.EventName, RemoveFromQueueSrc, fieldData);
                        }
                    }
                    break;
                case DCS_DataObjectType.System:
                    data = CreateSystemData();
                    break;
            }

            return data;
        }

        private AS_SystemData CreateSystemData()
        {
            // Only the kind and the format string are stored.
            return new AS_SystemData(SystemDataType, Format);
        }

        private AS_Data CreateCfgData(AsCfgItem item)
        {
            // Builds CFG data with the item's name, its default value parsed by value type, and
            // its editable flag. Empty defaults become false, a space, 0.0 or 0.
            if (item == null)
                return null;

            try
            {
                // Value types are matched exactly in upper case. Any other string, "Integer"
                // included, takes the string case.
                switch (item.ValueType)
                {
                    case "BOOLEAN":
                        // A default that fails to parse, such as "abc" for DOUBLE or a two-letter
                        // CHAR, is caught below and gives an empty string with the same name and
                        // editable flag.
                        bool boolData = String.IsNullOrEmpty(item.DefaultValue) ? false : Convert.ToBoolean(item.DefaultValue);
                        return new AS_Data(item.Name, boolData, DCS_DataObjectType.CFG) { IsEditable = item.Editable };
                    case "CHAR":
                        char charData = String.IsNullOrEmpty(item.DefaultValue) ? ' ' : Convert.ToChar(item.DefaultValue);
                        return new AS_Data(item.Name, charData, DCS_DataObjectType.CFG) { IsEditable = item.Editable };
                    case "DOUBLE":
                        double doubleData = String.IsNullOrEmpty(item.DefaultValue) ? 0.0 : Convert.ToDouble(item.DefaultValue);
                        return new AS_Data(item.Name, doubleData, DCS_DataObjectType.CFG) { IsEditable = item.Editable };
                    case "INTEGER":
                        long longData = String.IsNullOrEmpty(item.DefaultValue) ? 0 : Convert.ToInt64(item.DefaultValue);
                        return new AS_Data(item.Name, longData, DCS_DataObjectType.CFG) { IsEditable = item.Editable };
                    default:
                        return new AS_Data(item.Name, item.DefaultValue, DCS_DataObjectType.CFG) { IsEditable = item.Editable };
                }
            }
            catch (Exception)
            {
                return new AS_Data(item.Name, "", DCS_DataObjectType.CFG) { IsEditable = item.Editable };
            }
        }

        private AS_Data CreatePlcData(AsPlcItem item)
        {
            // PLC data carries only the item name and a zero value of its type; for example, a
            // DOUBLE item gives 0.0.
            if (item == null)
                return null;
            
            switch (item.ValueType)
            {
                case "BOOLEAN":
                    return new AS_Data(item.Name, false, DCS_DataObjectType.PLC);
                case "CHAR":
                    return new AS_Data(item.Name, '0', DCS_DataObjectType.PLC);
                case "DOUBLE":
                    return new AS_Data(item.Name, 0.0, DCS_DataObjectType.PLC);
                case "INTEGER":
                    return new AS_Data(item.Name, (long)0, DCS_DataObjectType.PLC);
                default:
                    return new AS_Data(item.Name, "", DCS_DataObjectType.PLC);
            }
        }

        private AS_Data CreateFieldData(AsEventField item)
        {
            // Field types are compared case-insensitively, with BOOL or BOOLEAN and INT, UINT or
            // INTEGER as aliases; for example, "uint" gives a long 0. ENUM and unknown types give
            // an empty string, and every field gets object type Text.
            if (item == null)
                return null;

            switch (item.FieldType.ToUpper())
            {
                case "BOOLEAN":
                case "BOOL":
                    return new AS_Data(item.FieldName, false, DCS_DataObjectType.Text);
                case "CHAR":
                    return new AS_Data(item.FieldName, '0', DCS_DataObjectType.Text);
                case "DOUBLE":
                    return new AS_Data(item.FieldName, 0.0, DCS_DataObjectType.Text);
                case "INTEGER":
                case "INT":
                case "UINT":
                    return new AS_Data(item.FieldName, (long) 0, DCS_DataObjectType.Text);
                case "ENUM":
                    return new AS_Data(item.FieldName, "", DCS_DataObjectType.Text);
                default:
                    return new AS_Data(item.FieldName, "", DCS_DataObjectType.Text);
            }
        }

        private AS_DataTrigger CreatePlcTrigger()
        {
            // Null when the destination is not a PLC item.
            var item = SelectedItem as AsPlcItem;
            if (item != null)
            {
                AS_Data data = CreatePlcData(item);
                AS_Data srcData = CreateSrcData();
                return new AS_DataTrigger(data, srcData, CurrentCondition);
            }

            return null;
        }

        private AS_DataTrigger CreateCfgTrigger()
        {
            // Null when the destination is not a configuration item.
            var item = SelectedItem as AsCfgItem;
            if (item != null)
            {
                AS_Data data = CreateCfgData(item);
                AS_Data srcData = CreateSrcData();
                return new AS_DataTrigger(data, srcData, CurrentCondition);
            }

            return null;
        }

        private AS_EventTrigger CreateEventTrigger()
        {
            var item = SelectedItem as AsEvent;
            if (item != null)
            {
                // A new event trigger starts with an empty list of data triggers.
                return new AS_EventTrigger(item.EventName, RemoveFromQueue, new List<AS_DataTrigger>());
            }

            return null;
        }

        private void CreateEventDataTrigger()
        {
            // Without a parent trigger nothing is posted. Entries are posted in DataList order,
            // which is the order in which the fields were first saved.
            if (ParentTrigger == null)
                return;

            foreach (AS_DataTrigger dTrigger in DataList)
            {
                PostMediatorMessage(DCSMediatorMessageDefs.ADD_STM_TRIGGER_REQ, dTrigger);
            }
        }

        private AS_ConnectionTrigger CreateConnectionTrigger()
        {
            var item = SelectedItem as string;
            // An empty name, or a destination that is not a string, gives null.
            if (!String.IsNullOrEmpty(item))
            {
                return new AS_ConnectionTrigger(item, ConnectionState)
                                  {
                                      Condition = CurrentCondition
                                  };
            }

            return null;
        }

        private string GetFormatString()
        {
            // Preview of Format applied to a current value. An empty format gives "". A Guid with
            // "N" gives 32 hex digits without hyphens, and Date uses today's date at midnight.
            if (String.IsNullOrEmpty(Format))
                return String.Empty;

            try
            {
                switch (SystemDataType)
                {
                    case AS_SystemDataType.Date:
                        return DateTime.Today.ToString(Format);

                    case AS_SystemDataType.DateTime:
                        return DateTime.Now.ToString(Format);

                    case AS_SystemDataType.Guid:
                        return Guid.NewGuid().ToString(Format);

                    case AS_SystemDataType.Time:
                        return DateTime.Now.ToString(Format);
                }
            }
            catch (Exception)
            {
                // An invalid format, such as "Q" for a Guid, throws FormatException, and the raw
                // format text is shown instead.
                return Format;
            }


            // Other system data kinds show the format text unchanged.
            return Format;
        }
        #endregion
    }
}
