using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ASSystemDataHelper;
using WelvaTo.Behavior;
using WelvaTo.Dialogs;
using WelvaTo.Utilities;
using WelvaTo.StateMachine;
using WelvaTo.ViewModels;
using AS_DynamicCellSUpervisorData;
using ASWpfAppNavigator;
using WAIASDCSStringsLibrary;
using WAIASDCSUIManager;

namespace WelvaTo.StateMachineDialogs
{
    public class DCSActionViewModel : AsDialogViewModelBase
    {
        #region FIELDS

        private List<AsEvent> _allEvents = new List<AsEvent>();
        private List<AsPlcItem> _allPlcItems = new List<AsPlcItem>();
        private readonly List<AsCfgItem> _allCfgItems = new List<AsCfgItem>();
        private ObservableCollection<AsPlcItem> _plcItemsList = new ObservableCollection<AsPlcItem>();
        private ObservableCollection<AsCfgItem> _cfgItemsList = new ObservableCollection<AsCfgItem>();
        private ObservableCollection<AsEvent> _eventsList = new ObservableCollection<AsEvent>();
        private ObservableCollection<SmEventViewModel> _eventItemsList = new ObservableCollection<SmEventViewModel>();
        private bool _isPlc;
        private bool _isCfg;
        private bool _isEvent;
        private bool _isStaticText;
        private bool _isCfgItem;
        private bool _isPlcItem;
        private bool _isEventData;
        private bool _isSystemData;
        private bool _enableSystemData;
        private string _sourceValue;
        private bool _booleanValue;
        private bool _booleanFalseValue;
        private bool _showTextbox;
        private bool _showRadioButton;
        private bool _addAnother;

        private int _selectedItemIndex = -1;
        private int _selectedSourceIndex = -1;
        private ObservableCollection<AsPlcItem> _plcSourceList = new ObservableCollection<AsPlcItem>();
        private ObservableCollection<AsCfgItem> _cfgSourceList = new ObservableCollection<AsCfgItem>();
        private ObservableCollection<SmEventViewModel> _eventSourceList = new ObservableCollection<SmEventViewModel>();
        private bool _isActionEq;
        private bool _isActionPlusEq;
        private bool _isActionMinusEq;
        private bool _isActionIncrement;
        private bool _isActionDecrement;
        private bool _isNumeral;
        private bool _showSource;
        private bool _showActionAction;
        private bool _showAddAnother;
        private bool _isDateTime;
        private bool _isGuid;
        private string _format;
        private bool _showTable;
        private static DCSActionViewModel _self;
        private ObservableCollection<EntryViewModel> _records = new ObservableCollection<EntryViewModel>();
        private ObservableCollection<System.Windows.Controls.DataGridColumn> _columnCollection;
        private NumericTextbox.MaskType _maskType;
        private bool _showEnums;
        private ObservableCollection<string> _enumsList = new ObservableCollection<string>();
        private int _selectedEnum;
        private string _comments = "";
        #endregion

        #region PUBLIC PROPERTIES

        #region Create Actions

        public bool IsPlc
        {
            get { return _isPlc; }
            set
            {
                _isPlc = value;
                // Only one of Plc, Cfg and Event may be true. Switching the destination type
                // clears the selection, which also resets the entered source values.
                if(_isPlc)
                {
                    IsCfg = false;
                    IsEvent = false;
                    CurrentItemType = DCS_DataObjectType.Plc;
                    SelectedItemIndex = -1;
                    ShowActionAction = true;
                    ShowSource = true;
                }
                OnPropertyChanged("IsPlc");
            }
        }
        public bool IsCfg
        {
            get { return _isCfg; }
            set
            {
                _isCfg = value;
                if (_isCfg)
                {
                    IsPlc = false;
                    IsEvent = false;
                    CurrentItemType = DCS_DataObjectType.Config;
                    SelectedItemIndex = -1;
                    ShowActionAction = true;
                    ShowSource = true;
                }
                OnPropertyChanged("IsCfg");
            }
        }
        public bool IsEvent
        {
            get { return _isEvent; }
            set
            {
                _isEvent = value;
                if (_isEvent)
                {
                    IsCfg = false;
                    IsPlc = false;
                    CurrentItemType = DCS_DataObjectType.Event;
                    SelectedItemIndex = -1;
                    ShowActionAction = true;
                    ShowSource = true;
                }
                OnPropertyChanged("IsEvent");
            }
        }

        public bool IsStaticText
        {
            get { return _isStaticText; }
            set
            {
                _isStaticText = value;
                // The source kinds are mutually exclusive. Setting the others false only re-raises
                // their change notifications and does not recurse back here.
                if(_isStaticText)
                {
                    IsCfgItem = false;
                    IsPlcItem = false;
                    IsEventData = false;
                    IsSystemData = false;
                    CurrentSourceType = DCS_DataObjectType.StaticText;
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
                    CurrentSourceType = DCS_DataObjectType.Config;

                    // Config sources are re-filtered against the current destination's data type.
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
                    CurrentSourceType = DCS_DataObjectType.Plc;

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

                    UpdateEventDataSourceList();
                }
                OnPropertyChanged("IsEventData");
            }
        }

        /// <summary>
        /// Gets or sets the is system data.
        /// </summary>
        /// <value>The is system data.</value>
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
                    // System data does not refresh any list, because its choices come from the
                    // DateTime and Guid radios.
                    CurrentSourceType = DCS_DataObjectType.SystemData;
                }
                OnPropertyChanged("IsSystemData");
            }
        }

        /// <summary>
        /// Gets or sets the enable system data.
        /// </summary>
        /// <value>The enable system data.</value>
        public bool EnableSystemData
        {
            get { return _enableSystemData; }
            set
            {
                _enableSystemData = value;
                OnPropertyChanged("EnableSystemData");
            }
        }
        /// <summary>
        /// Gets or sets the source value.
        /// </summary>
        /// <value>The source value.</value>
        public string SourceValue
        {
            get { return _sourceValue; }
            set
            {
                _sourceValue = value;
                OnPropertyChanged("SourceValue");
            }
        }

        /// <summary>
        /// Gets or sets the boolean value.
        /// </summary>
        /// <value>
        /// The boolean value.
        /// </value>
        public bool BooleanValue
        {
            get { return _booleanValue; }
            set
            {
                _booleanValue = value;
                // The two radios are kept mutually exclusive. SelectedSource holds the boolean
                // that is chosen.
                if(_booleanValue)
                {
                    BooleanFalseValue = false;
                }
                OnPropertyChanged("BooleanValue");

                SelectedSource = _booleanValue;
            }
        }

        /// <summary>
        /// Gets or sets the boolean false value.
        /// </summary>
        /// <value>
        /// The boolean false value.
        /// </value>
        public bool BooleanFalseValue
        {
            get { return _booleanFalseValue; }
            set
            {
                _booleanFalseValue = value;
                if (_booleanFalseValue)
                {
                    BooleanValue = false;
                }
                OnPropertyChanged("BooleanFalseValue");

                // SelectedSource follows BooleanValue, so choosing "false" stores false.
                SelectedSource = BooleanValue;
            }
        }

        /// <summary>
        /// Gets or sets the show textbox.
        /// </summary>
        /// <value>
        /// The show textbox.
        /// </value>
        public bool ShowTextbox
        {
            get { return _showTextbox; }
            set
            {
                _showTextbox = value;
                if (_showTextbox)
                {
                    // Only the backing fields are set here, to avoid recursion, and all three
                    // visibility names are raised.
                    _showRadioButton = false;
                    _showEnums = false;
                }
                OnPropertyChanged("ShowTextbox");
                OnPropertyChanged("ShowRadioButton");
                OnPropertyChanged("ShowEnums");
            }
        }

        /// <summary>
        /// Gets or sets the show radio button.
        /// </summary>
        /// <value>
        /// The show radio button.
        /// </value>
        public bool ShowRadioButton
        {
            get { return _showRadioButton; }
            set
            {
                _showRadioButton = value;
                if(_showRadioButton)
                {
                    _showTextbox = false;
                    _showEnums = false;
                }
                OnPropertyChanged("ShowTextbox");
                OnPropertyChanged("ShowRadioButton");
                OnPropertyChanged("ShowEnums");
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the add another.
        /// </summary>
        /// <value>
        /// The add another.
        /// </value>
        public bool AddAnother
        {
            get { return _addAnother; }
            set
            {
                _addAnother = value;
                OnPropertyChanged("AddAnother");
            }
        }

        #region ItemsList
        /// <summary>
        /// Gets or sets the plc items list.
        /// </summary>
        /// <value>
        /// The plc items list.
        /// </value>
        public ObservableCollection<AsPlcItem> PlcItemsList
        {
            get { return _plcItemsList; }
            set { _plcItemsList = value;
                OnPropertyChanged("PlcItemsList");
            }
        }

        /// <summary>
        /// Gets or sets the CFG items list.
        /// </summary>
        /// <value>
        /// The CFG items list.
        /// </value>
        public ObservableCollection<AsCfgItem> CfgItemsList
        {
            get { return _cfgItemsList; }
            set { _cfgItemsList = value;
                OnPropertyChanged("CfgItemsList");
            }
        }

        /// <summary>
        /// Gets or sets the events list.
        /// </summary>
        /// <value>
        /// The events list.
        /// </value>
        public ObservableCollection<AsEvent> EventsList
        {
            get { return _eventsList; }
            set { _eventsList = value;
                OnPropertyChanged("EventsList");
            }
        }

        public ObservableCollection<SmEventViewModel> EventItemsList
        {
            get { return _eventItemsList; }
            set { _eventItemsList = value;
                OnPropertyChanged("EventItemsList");
            }
        }

        public int SelectedItemIndex
        {
            get { return _selectedItemIndex; }
            set
            {
                _selectedItemIndex = value;
                OnPropertyChanged("SelectedItemIndex");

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

                SetSelectedSource(_selectedSourceIndex);
            }
        }

        /// <summary>
        /// Gets or sets the plc source list.
        /// </summary>
        /// <value>
        /// The plc source list.
        /// </value>
        public ObservableCollection<AsPlcItem> PlcSourceList
        {
            get { return _plcSourceList; }
            set
            {
                _plcSourceList = value;
                OnPropertyChanged("PlcSourceList");
            }
        }

        /// <summary>
        /// Gets or sets the CFG source list.
        /// </summary>
        /// <value>
        /// The CFG source list.
        /// </value>
        public ObservableCollection<AsCfgItem> CfgSourceList
        {
            get { return _cfgSourceList; }
            set
            {
                _cfgSourceList = value;
                OnPropertyChanged("CfgSourceList");
            }
        }
        /// <summary>
        /// Gets or sets the event source list.
        /// </summary>
        /// <value>
        /// The event source list.
        /// </value>
        public ObservableCollection<SmEventViewModel> EventSourceList
        {
            get { return _eventSourceList; }
            set
            {
                _eventSourceList = value;
                OnPropertyChanged("EventSourceList");
            }
        }
        #endregion

        #region Action Update

        /// <summary>
        /// Gets or sets a value indicating whether this instance is action eq.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is action eq; otherwise, <c>false</c>.
        /// </value>
        public bool IsActionEq
        {
            get { return _isActionEq;}
            set
            {
                _isActionEq = value;
                if(_isActionEq)
                {
                    IsActionPlusEq = false;
                    IsActionMinusEq = false;
                    IsActionIncrement = false;
                    IsActionDecrement = false;
                    
                    ActionAction = DCS_DataAction.Equal;

                    ShowSource = true;
                }
                OnPropertyChanged("IsActionEq");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is action plus eq.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is action plus eq; otherwise, <c>false</c>.
        /// </value>
        public bool IsActionPlusEq
        {
            get { return _isActionPlusEq; }
            set
            {
                _isActionPlusEq = value;
                if (_isActionPlusEq)
                {
                    IsActionEq = false;
                    IsActionMinusEq = false;
                    IsActionIncrement = false;
                    IsActionDecrement = false;

                    ActionAction = DCS_DataAction.PlusEqual;

                    ShowSource = true;
                }
                OnPropertyChanged("IsActionPlusEq");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is action minus eq.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is action minus eq; otherwise, <c>false</c>.
        /// </value>
        public bool IsActionMinusEq
        {
            get { return _isActionMinusEq; }
            set
            {
                _isActionMinusEq = value;
                if (_isActionMinusEq)
                {
                    IsActionEq = false;
                    IsActionPlusEq = false;
                    IsActionIncrement = false;
                    IsActionDecrement = false;

                    ActionAction = DCS_DataAction.MinusEqual;

                    ShowSource = true;
                }
                OnPropertyChanged("IsActionMinusEq");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is action increment.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is action increment; otherwise, <c>false</c>.
        /// </value>
        public bool IsActionIncrement
        {
            get { return _isActionIncrement; }
            set
            {
                _isActionIncrement = value;
                if (_isActionIncrement)
                {
                    IsActionEq = false;
                    IsActionPlusEq = false;
                    IsActionMinusEq = false;
                    IsActionDecrement = false;

                    ActionAction = DCS_DataAction.Increment;

                    // Increment and decrement need no source value, so the source section is
                    // hidden.
                    ShowSource = false;
                }
                OnPropertyChanged("IsActionIncrement");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is action decrement.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is action decrement; otherwise, <c>false</c>.
        /// </value>
        public bool IsActionDecrement
        {
            get { return _isActionDecrement; }
            set
            {
                _isActionDecrement = value;
                if (_isActionDecrement)
                {
                    IsActionEq = false;
                    IsActionPlusEq = false;
                    IsActionMinusEq = false;
                    IsActionIncrement = false;

                    ActionAction = DCS_DataAction.Decrement;

                    ShowSource = false;
                }
                OnPropertyChanged("IsActionDecrement");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is numeral.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is numeral; otherwise, <c>false</c>.
        /// </value>
        public bool IsNumeral
        {
            get { return _isNumeral; }
            set
            {
                _isNumeral = value;
                OnPropertyChanged("IsNumeral");
            }
        }
        #endregion

        #region Visibilities
        /// <summary>
        /// Gets or sets the show source.
        /// </summary>
        /// <value>
        /// The show source.
        /// </value>
        public bool ShowSource
        {
            get { return _showSource; }
            set
            {
                _showSource = value;
                OnPropertyChanged("ShowSource");
            }
        }

        /// <summary>
        /// Gets or sets the show action action.
        /// </summary>
        /// <value>
        /// The show action action.
        /// </value>
        public bool ShowActionAction
        {
            get { return _showActionAction; }
            set
            {
                _showActionAction = value;
                OnPropertyChanged("ShowActionAction");
            }
        }

        /// <summary>
        /// Gets or sets the show add another.
        /// </summary>
        /// <value>
        /// The show add another.
        /// </value>
        public bool ShowAddAnother
        {
            get { return _showAddAnother; }
            set
            {
                _showAddAnother = value; 
                OnPropertyChanged("ShowAddAnother");
            }
        }
        #endregion

        #region System Data

        /// <summary>
        /// Gets or sets a value indicating whether this instance is date time.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is date time; otherwise, <c>false</c>.
        /// </value>
        public bool IsDateTime
        {
            get { return _isDateTime; }
            set {
                _isDateTime = value; 
                if(_isDateTime)
                {
                    IsGuid = false;
                    SystemDataType = AS_SystemDataType.DateTime;
                    // Changing the system type clears the format, because a format for one type is
                    // rarely valid for the other.
                    Format = string.Empty;
                }
                OnPropertyChanged("IsDateTime");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is unique uid.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is unique uid; otherwise, <c>false</c>.
        /// </value>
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
                    Format = string.Empty;
                }
                OnPropertyChanged("IsGuid");
            }
        }

        /// <summary>
        /// Gets or sets the format.
        /// </summary>
        /// <value>
        /// The format.
        /// </value>
        public string Format
        {
            get { return _format; }
            set { _format = value; 
                OnPropertyChanged("Format");
                OnPropertyChanged("FormatString");
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the show table.
        /// </summary>
        /// <value>
        /// The show table.
        /// </value>
        public bool ShowTable
        {
            get { return _showTable; }
            set { _showTable = value; 
                OnPropertyChanged("ShowTable");
            }
        }

        /// <summary>
        /// Gets the format string.
        /// </summary>
        /// <value>
        /// The format string.
        /// </value>
        public string FormatString
        {
            get { return GetFormatString(); }
        }
        /// <summary>
        /// Gets or sets the current action.
        /// </summary>
        /// <value>
        /// The current action.
        /// </value>
        public AS_Data CurrentAction { get; set; }

        /// <summary>
        /// Gets or sets the action action.
        /// </summary>
        /// <value>
        /// The action action.
        /// </value>
        public DCS_DataAction ActionAction { get; set; }

        /// <summary>
        /// Gets or sets the type of the current item.
        /// </summary>
        /// <value>
        /// The type of the current item.
        /// </value>
        public DCS_DataObjectType CurrentItemType { get; set; }

        /// <summary>
        /// Gets or sets the type of the current source.
        /// </summary>
        /// <value>
        /// The type of the current source.
        /// </value>
        public DCS_DataObjectType CurrentSourceType { get; set; }

        /// <summary>
        /// Gets or sets the type of the current data.
        /// </summary>
        /// <value>
        /// The type of the current data.
        /// </value>
        public DCS_DataType CurrentDataType { get; set; }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>
        /// The selected item.
        /// </value>
        public object SelectedItem { get; set; }

        /// <summary>
        /// Gets or sets the selected source.
        /// </summary>
        /// <value>
        /// The selected source.
        /// </value>
        public object SelectedSource { get; set; }

        /// <summary>
        /// Gets or sets the type of the system data.
        /// </summary>
        /// <value>
        /// The type of the system data.
        /// </value>
        public AS_SystemDataType SystemDataType { get; set; }

        public static DCSActionViewModel Instance()
        {
            // The instance is created on first use, and the constructor also overwrites _self, so
            // the newest instance built is the one returned.
            return _self ?? (_self = new DCSActionViewModel());
        }

        public bool EnableActionPlc
        {
            get { return EnableTypePlc(); }
        }

        public bool EnableActionCfg
        {
            get { return EnableTypeCfg(); }
        }
        public bool EnableActionEvent
        {
            get { return EnableTypeEvent(); }
        }

        /// <summary>
        /// Gets or sets the system data.
        /// </summary>
        /// <value>
        /// The system data.
        /// </value>
        public AsSystemSnapshot SystemData { get; set; }

        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        /// <value>
        /// The configuration.
        /// </value>
        public List<AsCfgItem> Configuration { get; set; }

        #region Custom Fields
        /// <summary>
        /// Gets or sets the data list.
        /// </summary>
        /// <value>
        /// The data list.
        /// </value>
        public List<AS_Data> DataList { get; set; }

        /// <summary>
        /// Gets or sets the table items.
        /// </summary>
        /// <value>
        /// The table items.
        /// </value>
        public ObservableCollection<EntryViewModel> TableItems
        {
            get { return _records; }
            set
            {
                _records = value;
                OnPropertyChanged("TableItems");
            }
        }

        /// <summary>
        /// Gets or sets the column collection.
        /// </summary>
        /// <value>
        /// The column collection.
        /// </value>
        public ObservableCollection<System.Windows.Controls.DataGridColumn> ColumnCollection
        {
            // Made on first use, so that the view model is built without loading WPF types.
            get { return _columnCollection ?? (_columnCollection = new ObservableCollection<System.Windows.Controls.DataGridColumn>()); }
            set { _columnCollection = value;
                OnPropertyChanged("ColumnCollection");
            }
        }

        /// <summary>
        /// Gets or sets the selected table item.
        /// </summary>
        /// <value>
        /// The selected table item.
        /// </value>
        public EntryViewModel SelectedTableItem
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the current tree item.
        /// </summary>
        /// <value>
        /// The current tree item.
        /// </value>
        public SmTreeViewModelBase CurrentTreeItem
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the type of the mask.
        /// </summary>
        /// <value>
        /// The type of the mask.
        /// </value>
        public NumericTextbox.MaskType MaskType
        {
            get { return _maskType; }
            set
            {
                _maskType = value;
                OnPropertyChanged("MaskType");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show enums].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show enums]; otherwise, <c>false</c>.
        /// </value>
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
        /// Gets or sets a value indicating whether [enable source data].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable source data]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableSourceData
        {
            // An enum destination takes its value from the enum list, so other source data is
            // disabled.
            get { return !ShowEnums; }
        }

        /// <summary>
        /// Gets or sets the enums list.
        /// </summary>
        /// <value>
        /// The enums list.
        /// </value>
        public ObservableCollection<string> EnumsList
        {
            get { return _enumsList; }
            set
            {
                _enumsList = value;
                OnPropertyChanged("EnumsList");
            }
        }

        /// <summary>
        /// Gets or sets the index of the selected enum.
        /// </summary>
        /// <value>
        /// The index of the selected enum.
        /// </value>
        public int SelectedEnum
        {
            get { return _selectedEnum; }
            set
            {
                _selectedEnum = value;
                OnPropertyChanged("SelectedEnum");
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the comments.
        /// </summary>
        /// <value>
        /// The comments.
        /// </value>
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
        /// Gets or sets the dialog ok.
        /// </summary>
        /// <value>
        /// The dialog ok.
        /// </value>
        public string DialogOk { get; set; }

        /// <summary>
        /// Gets or sets the dialog cancel.
        /// </summary>
        /// <value>
        /// The dialog cancel.
        /// </value>
        public string DialogCancel { get; set; }

        /// <summary>
        /// Gets or sets the action action title.
        /// </summary>
        /// <value>
        /// The action action title.
        /// </value>
        public string ActionActionTitle { get; set; }

        /// <summary>
        /// Gets or sets the action type.
        /// </summary>
        /// <value>
        /// The action type.
        /// </value>
        public string ActionType { get; set; }

        /// <summary>
        /// Gets or sets the destination data.
        /// </summary>
        /// <value>
        /// The destination data.
        /// </value>
        public string DestinationData { get; set; }

        /// <summary>
        /// Gets or sets the source type.
        /// </summary>
        /// <value>
        /// The source type.
        /// </value>
        public string SourceType { get; set; }

        /// <summary>
        /// Gets or sets the source data.
        /// </summary>
        /// <value>
        /// The source data.
        /// </value>
        public string SourceData { get; set; }

        /// <summary>
        /// Gets or sets the remove events.
        /// </summary>
        /// <value>
        /// The remove events.
        /// </value>
        public string RemoveEvents { get; set; }

        /// <summary>
        /// Gets or sets the add another title.
        /// </summary>
        /// <value>
        /// The add another title.
        /// </value>
        public string AddAnotherTitle { get; set; }

        /// <summary>
        /// Gets or sets the string title.
        /// </summary>
        /// <value>
        /// The string title.
        /// </value>
        public string StringTitle { get; set; }

        /// <summary>
        /// Gets or sets the format title.
        /// </summary>
        /// <value>
        /// The format title.
        /// </value>
        public string FormatTitle { get; set; }

        /// <summary>
        /// Gets or sets the add entry.
        /// </summary>
        /// <value>
        /// The add entry.
        /// </value>
        public string AddEntry { get; set; }

        /// <summary>
        /// Gets or sets the edit entry.
        /// </summary>
        /// <value>
        /// The edit entry.
        /// </value>
        public string EditEntry { get; set; }
        /// <summary>
        /// Gets or sets the delete entry.
        /// </summary>
        /// <value>
        /// The delete entry.
        /// </value>
        public string DeleteEntry { get; set; }
        /// <summary>
        /// Gets or sets the comments title.
        /// </summary>
        /// <value>
        /// The comments title.
        /// </value>
        public string CommentsTitle { get; set; }
        #endregion

        #region COMMANDS

        /// <summary>
        /// Gets the ok command.
        /// </summary>
        /// <value>
        /// The ok command.
        /// </value>
        public RelayCommand OkCommand { get; set; }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        public RelayCommand CancelCommand { get; set; }

        /// <summary>
        /// Gets the add entry command.
        /// </summary>
        /// <value>
        /// The add entry command.
        /// </value>
        public RelayCommand AddEntryCommand { get; set; }

        /// <summary>
        /// Gets the edit entry command.
        /// </summary>
        /// <value>
        /// The edit entry command.
        /// </value>
        public RelayCommand EditEntryCommand { get; set; }

        /// <summary>
        /// Gets the delete entry command.
        /// </summary>
        /// <value>
        /// The delete entry command.
        /// </value>
        public RelayCommand DeleteEntryCommand { get; set; }
        #endregion

        #region CONSTRUCTOR

        public DCSActionViewModel()
            : base("", Utility.GetLanguageCode(), true)
        {
            // Each new dialog instance replaces the shared instance.
            _self = this;

            IsCreate = true;
            ShowAddAnother = true;
            SourceValue = string.Empty;
            // BooleanValue is set to true so that a new boolean source defaults to true.
            BooleanValue = true;
            AddAnother = false;
            Format = string.Empty;
            DataList = new List<AS_Data>();
            ShowTable = false;
            ShowEnums = false;

            LoadStrings();

            OkCommand = new RelayCommand(p => OnOk(), p => CanOk());
            CancelCommand = new RelayCommand(p => OnCancel(), null);
            AddEntryCommand = new RelayCommand(p => OnAddEntry(), p => CanAddEntry());
            EditEntryCommand = new RelayCommand(p => OnEditEntry(), p => CanEditEntry());
            DeleteEntryCommand = new RelayCommand(p => OnDeleteEntry(), p => CanDeleteEntry());
        }

        #endregion

        #region METHODS

        #region Private


        /// <summary>
        /// Loads the strings.
        /// </summary>
        private void LoadStrings()
        {
            // Without a culture the captions stay null.
            if (CurrentCulture == null)
                return;

            Caption = IsCreate
                          ? StringsHelper.LoadLocalizedString("DCS_CreateAction", CurrentCulture)
                          : StringsHelper.LoadLocalizedString("DCS_EditAction", CurrentCulture);

            DialogOk = StringsHelper.LoadLocalizedString("DCS_Ok", CurrentCulture);
            DialogCancel = StringsHelper.LoadLocalizedString("DCS_Cancel", CurrentCulture);
            ActionType = StringsHelper.LoadLocalizedString("DCS_ActionType", CurrentCulture);
            ActionActionTitle = StringsHelper.LoadLocalizedString("DCS_ActionAction", CurrentCulture);
            DestinationData = StringsHelper.LoadLocalizedString("DCS_DestinationData", CurrentCulture);
            SourceType = StringsHelper.LoadLocalizedString("DCS_SourceType", CurrentCulture);
            SourceData = StringsHelper.LoadLocalizedString("DCS_SourceData", CurrentCulture);
            RemoveEvents = StringsHelper.LoadLocalizedString("DCS_RemoveEvents", CurrentCulture);
            AddAnotherTitle = StringsHelper.LoadLocalizedString("DCS_AddAnother", CurrentCulture);
            StringTitle = StringsHelper.LoadLocalizedString("DCS_String", CurrentCulture);
            FormatTitle = StringsHelper.LoadLocalizedString("DCS_Format", CurrentCulture);
            AddEntry = StringsHelper.LoadLocalizedString("DCS_AddEntry", CurrentCulture);
            EditEntry = StringsHelper.LoadLocalizedString("DCS_EditEntry", CurrentCulture);
            DeleteEntry = StringsHelper.LoadLocalizedString("DCS_DeleteEntry", CurrentCulture);
            CommentsTitle = StringsHelper.LoadLocalizedString("DCS_Comments", CurrentCulture);

            OnPropertyChanged("DialogOk");
            OnPropertyChanged("DialogCancel");
            OnPropertyChanged("ActionType");
            OnPropertyChanged("ActionActionTitle");
            OnPropertyChanged("DestinationData");
            OnPropertyChanged("SourceType");
            OnPropertyChanged("SourceData");
            OnPropertyChanged("RemoveEvents");
            OnPropertyChanged("AddAnotherTitle");
            OnPropertyChanged("StringTitle");
            OnPropertyChanged("FormatTitle");
            OnPropertyChanged("AddEntry");
            OnPropertyChanged("EditEntry");
            OnPropertyChanged("DeleteEntry");
            OnPropertyChanged("CommentsTitle");
        }

        private bool EnableTypePlc()
        {
            // In create mode every destination type can be chosen. In edit mode only the type that
            // was loaded can.
            if (IsCreate) return true;
            return IsPlc;
        }

        private bool EnableTypeCfg()
        {
            if (IsCreate) return true;
            return IsCfg;
        }
        private bool EnableTypeEvent()
        {
            if (IsCreate) return true;
            return IsEvent;
        }

        #endregion

        #region Public

        /// <summary>
        /// Initializes the specified ent.
        /// </summary>
        /// <param name="ent">The ent.</param>
        /// <param name="configItems">The config items.</param>
        public void Initialize(AsSystemSnapshot ent, List<AsCfgItem> configItems)
        {
            SystemData = ent;
            Configuration = configItems;

            LoadConfiguration(configItems);
            LoadSystemSnapshot(ent);
            if (IsCreate)
            {
                IsPlc = true;
                IsActionEq = true;
                // With no PLC items, the index stays -1 so that nothing is selected and OK remains
                // disabled.
                if (_allPlcItems.Count > 0)
                {
                    SelectedItemIndex = 0;
                }
                else
                {
                    SelectedItemIndex = -1;
                }
                // The source radio is set after the destination index. This way SetShowTextbox
                // sees the selected item's data type when it chooses the textbox or the radio
                // buttons.
                IsStaticText = true;
                IsDateTime = true;
            }
        }

        private void LoadSystemSnapshot(AsSystemSnapshot ent)
        {
            if (ent == null)
                return;

            // The lists are replaced by the snapshot's lists rather than copied, and the bound
            // collections below are refilled from them.
            PlcItemsList.Clear();
            PlcSourceList.Clear();
            EventItemsList.Clear();
            EventSourceList.Clear();

            _allEvents = ent.Events;
            _allPlcItems = ent.PlcItems;

            foreach (var item in _allPlcItems)
            {
                PlcItemsList.Add(item);
                PlcSourceList.Add(item);
            }

            foreach (var ev in _allEvents)
            {
                // Each event is wrapped twice, with a different last argument for the destination
                // tree and the source tree.
                EventItemsList.Add(new SmEventViewModel(ev, "Action", true));
                EventSourceList.Add(new SmEventViewModel(ev, "Action", false));
            }
        }

        /// <summary>
        /// Loads the configuration.
        /// </summary>
        /// <param name="ent">The ent.</param>
        private void LoadConfiguration(IEnumerable<AsCfgItem> ent)
        {
            if (ent == null)
                return;

            // The lists are cleared before refilling, so calling this again does not duplicate the
            // config items.
            _allCfgItems.Clear();
            _allCfgItems.AddRange(ent);

            CfgItemsList.Clear();
            CfgSourceList.Clear();

            foreach (var item in _allCfgItems)
            {
                CfgItemsList.Add(item);
                CfgSourceList.Add(item);
            }
        }

        /// <summary>
        /// Loads the action.
        /// </summary>
        /// <param name="action">The action.</param>
        public void LoadAction(AS_Data action)
        {
            // The caption is switched to "edit" even when action is null.
            Caption = StringsHelper.LoadLocalizedString("DCS_EditAction", CurrentCulture);
            if (action == null)
                return;

            CurrentAction = action;
            // Comments
            Comments = action.Comments;
            switch (action.ObjectType)
            {
                case DCS_DataObjectType.Plc:
                    IsPlc = true;
                    InitializePlcAction(action);
                    break;
                case DCS_DataObjectType.Config:
                    IsCfg = true;
                    InitializeCfgAction(action);
                    break;
                case DCS_DataObjectType.Event:
                    IsEvent = true;
                    InitializeEventAction(action);
                    break;
            }
            // Only the loaded type stays enabled now that IsCreate is false.
            OnPropertyChanged("EnableActionPlc");
            OnPropertyChanged("EnableActionCfg");
            OnPropertyChanged("EnableActionEvent");
        }

        /// <summary>
        /// Sets the type of the action.
        /// </summary>
        /// <param name="action">The action.</param>
        private void SetActionAction(DCS_DataAction action)
        {
            switch (action)
            {
                case DCS_DataAction.Equal:
                    IsActionEq = true;
                    break;
                case DCS_DataAction.PlusEqual:
                    IsActionPlusEq = true;
                    break;
                case DCS_DataAction.MinusEqual:
                    IsActionMinusEq = true;
                    break;
                case DCS_DataAction.Increment:
                    IsActionIncrement = true;
                    break;
                case DCS_DataAction.Decrement:
                    IsActionDecrement = true;
                    break;
            }
        }

        /// <summary>
        /// Initializes the plc action.
        /// </summary>
        /// <param name="action">The action.</param>
        private void InitializePlcAction(AS_Data action)
        {
            if (action == null)
                return;

            AS_Data src = null;
            if (action is AS_DynamicData)
            {
                var data = action as AS_DynamicData;
                src = data.sourceData;
                SetActionAction(data.Action);
            }
            else
            {
                SetActionAction(DCS_DataAction.Equal);
            }

            PlcItemsList.Clear();
            foreach (var plc in _allPlcItems)
            {
                // In edit mode the destination list is narrowed to the one item being edited, so
                // SelectedItemIndex 0 always refers to it.
                if (plc.Name == action.Name)
                {
                    PlcItemsList.Add(plc);
                    SelectedItemIndex = 0;
                    SelectedItem = PlcItemsList[0];
                    break;
                }
            }
            // The data type must be known before the source is restored. It decides between the
            // textbox and the radio buttons and filters the source lists.
            SetDataType();

            if (action is AS_DynamicData)
            {
                InitializeSrcData(src);
            }
            else
            {
                InitializeStaticSource(action);
            }
        }

        /// <summary>
        /// Initializes the static source.
        /// </summary>
        /// <param name="data">The data.</param>
        private void InitializeStaticSource(AS_Data data)
        {
            try
            {
                // The catch covers BoolData throwing for non-boolean data. In that case the false
                // radio is used.
                if (data.BoolData)
                {
                    BooleanValue = true;
                    BooleanFalseValue = false;
                }
                else
                {
                    BooleanFalseValue = true;
                    BooleanValue = false;
                }
            }
            catch (Exception)
            {
                BooleanFalseValue = true;
                BooleanValue = false;
            }

            SourceValue = data.StrData;
            
            IsStaticText = true;
            IsCfgItem = false;
            IsPlcItem = false;
            IsEventData = false;
            IsSystemData = false;
            CurrentSourceType = DCS_DataObjectType.StaticText;
            SetShowTextbox();
        }

        /// <summary>
        /// Initializes the source data.
        /// </summary>
        /// <param name="srcData">The SRC data.</param>
        private void InitializeSrcData(AS_Data srcData)
        {
            if (srcData == null)
                return;

            DCS_DataObjectType type = srcData.ObjectType;
            if (type == DCS_DataObjectType.Plc)
            {
                IsPlcItem = true;

                var item = PlcSourceList.FirstOrDefault(p => p.Name == srcData.Name);
                if (item != null)
                {
                    SelectedSourceIndex = PlcSourceList.IndexOf(item);
                    SelectedSource = item;
                }
                else
                {
                    SelectedSourceIndex = -1;
                    SelectedSource = null;
                }
            }
            else if (type == DCS_DataObjectType.Config)
            {
                IsCfgItem = true;

                var item = CfgSourceList.FirstOrDefault(c => c.Name == srcData.Name);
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
            else if (type == DCS_DataObjectType.Event)
            {
                IsEventData = true;
                var evData = srcData as AS_Event;
                if (evData != null)
                {
                    var list = evData.EventDataList;
                    var item = EventSourceList.FirstOrDefault(ev => ev.Name == evData.Name);
                    if (item != null && list != null)
                    {
                        item.IsExpanded = true;
                        foreach (var node in item.Children)
                        {
                            // Only the first entry of EventDataList is matched against the tree's
                            // fields. An empty list throws here.
                            var child = node as SmEventFieldViewModel;
                            if (child != null && child.FieldName == list[0].Name)
                            {
                                SelectedSource = child;
                                return;
                            }
                        }
                    }
                }
                // This is reached only when no matching field was found. On a match the method
                // returns early with the selection set.
                SelectedSource = null;
            }
            else if (type == DCS_DataObjectType.SystemData)
            {
                IsSystemData = true;

                var sysData = srcData as AS_SystemData;
                if (sysData != null)
                {
                    switch (sysData.SystemType)
                    {
                        case AS_SystemDataType.DateTime:
                            IsDateTime = true;
                            break;
                        case AS_SystemDataType.Guid:
                            IsGuid = true;
                            break;
                    }

                    Format = sysData.Format;
                }
            }
            else
            {
                try
                {
                    if (srcData.BoolData)
                    {
                        BooleanValue = true;
                        BooleanFalseValue = false;
                    }
                    else
                    {
                        BooleanFalseValue = true;
                        BooleanValue = false;
                    }
                }
                catch (Exception)
                {
                    BooleanFalseValue = true;
                    BooleanValue = false;
                }

                SourceValue = srcData.StrData;

                IsStaticText = true;
                IsCfgItem = false;
                IsPlcItem = false;
                IsEventData = false;
                IsSystemData = false;
                CurrentSourceType = DCS_DataObjectType.StaticText;
                SetShowTextbox();
            }
        }

        /// <summary>
        /// Initializes the CFG action.
        /// </summary>
        /// <param name="action">The action.</param>
        private void InitializeCfgAction(AS_Data action)
        {
            if (action == null)
                return;

            AS_Data src = null;
            if (action is AS_DynamicData)
            {
                var data = action as AS_DynamicData;
                src = data.sourceData;
                SetActionAction(data.Action);
            }
            else
            {
                SetActionAction(DCS_DataAction.Equal);
            }

            CfgItemsList.Clear();
            foreach (var config in _allCfgItems)
            {
                if (config.Name == action.Name)
                {
                    CfgItemsList.Add(config);
                    SelectedItemIndex = 0;
                    SelectedItem = CfgItemsList[0];
                    break;
                }
            }
            SetDataType();

            if (action is AS_DynamicData)
            {
                InitializeSrcData(src);
            }
            else
            {
                InitializeStaticSource(action);
            }
        }

        /// <summary>
        /// Initializes the event action.
        /// </summary>
        /// <param name="action">The action.</param>
        private void InitializeEventAction(AS_Data action)
        {
            if (action == null)
                return;

            var ev = action as AS_Event;
            if(ev == null)
                return;

            // The destination list is narrowed to the edited event, and its stored field values
            // are copied into DataList for per-field editing.
            EventItemsList.Clear();
            foreach (var evt in _allEvents)
            {
                if (evt.EventName == ev.Name)
                {
                    var item = new SmEventViewModel(evt, "Action", true);
                    EventItemsList.Add(item);
                    SetSelectedItem(item);
                }
            }

            foreach (var data in ev.EventDataList)
            {
                DataList.Add(data);
            }

        }

        /// <summary>
        /// Sets the selected item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void SetSelectedItem(EventTreeViewModelBase item)
        {
            // there is a possibility that the same field (source field) may have been set in a table, a certain event and an enum
            // before attempting to change the event, we should check if the field has been set and keep it there for easy reference.
            CheckAndSetPreviousField(item, SelectedItem as SmEventFieldViewModel);

            if(item is SmEventViewModel)
            {
                SelectedItem = item;
                var eventItem = item as SmEventViewModel;
                if (eventItem.CurrentEvent == null)
                    return;

                // IF EVENT HAS NO FIELDS, then action and source list needs to be hidden
                if (eventItem.CurrentEvent.FieldsList.Count == 0)
                {
                    ShowActionAction = false;
                    ShowSource = false;
                }
                else
                {
                    ShowActionAction = true;
                    ShowSource = true;
                }
                ShowTable = false;
            }
            else if (item is SmEventFieldViewModel)
            {
                SelectedItem = item;
                var fdItem = item as SmEventFieldViewModel;
                // A field with no sub-fields is a scalar. A field with sub-fields is shown as a
                // table grid, and its rows are edited through the Add, Edit and Delete entry
                // commands.
                if (fdItem.CurrentField != null &&
                        fdItem.CurrentField.Fields.Count == 0)
                {
                    // A scalar that has a ParentObject is treated as a nested structure member. It
                    // cannot take a source, so the action and source panels are hidden for it.
                    if (fdItem.CurrentField.ParentObject == null)
                    {
                        CurrentDataType = Utility.StringToDcsDataType(fdItem.CurrentField.FieldType);
                        if (fdItem.CurrentField.FieldType == "enum")
                        {
                            IsStaticText = true;
                            ShowEnums = true;
                            EnumsList.Clear();
                            foreach (var enm in fdItem.CurrentField.Enums)
                            {
                                EnumsList.Add(enm);
                            }
                            // The first enum value is preselected only when creating. When
                            // editing, PopulateFieldSource sets SelectedEnum from the stored value
                            // just below.
                            if (EnumsList.Count > 0 && IsCreate)
                            {
                                SelectedEnum = 0;
                            }
                        }
                        else
                        {
                            ShowEnums = false;
                            EnumsList.Clear();
                        }
                        ShowActionAction = true;
                        ShowSource = true;
                        ShowTable = false;
                        UpdateSourceList();
                        PopulateFieldSource(fdItem);
                    }
                    else
                    {
                        CurrentDataType = DCS_DataType.Structure;
                        ShowActionAction = false;
                        ShowSource = false;
                        ShowTable = false;
                    }
                }
                else
                {
                    CurrentDataType = DCS_DataType.Structure;
                    ShowActionAction = false;
                    ShowSource = false;
                    ShowTable = true;
                    CreateTableColumns(fdItem);
                    PopulateTableGrid(fdItem);
                }
            }
            else
            {
                SelectedItem = null;
            }
        }

        /// <summary>
        /// Populates the table grid.
        /// </summary>
        /// <param name="item">The item.</param>
        private void PopulateTableGrid(SmEventFieldViewModel item)
        {
            if (item == null || item.CurrentField == null)
                return;

            TableItems.Clear();

            foreach (var data in DataList)
            {
                if (data.Name == item.FieldName)
                {
                    var dataList = data.DataList;
                    foreach (var ch in dataList)
                    {
                        TableItems.Add(new EntryViewModel(ch));
                    }
                }
            }

            OnPropertyChanged("TableItems");
        }

        /// <summary>
        /// Populates the field source.
        /// </summary>
        /// <param name="item">The item.</param>
        private void PopulateFieldSource(SmEventFieldViewModel item)
        {
            if (item == null || item.CurrentField == null)
                return;

            foreach (var data in DataList)
            {
                if (data.Name == item.FieldName)
                {
                    if (data is AS_DynamicData)
                    {
                        var ddata = data as AS_DynamicData;
                        SetActionAction(ddata.Action);

                        if (item.CurrentField.FieldType == "enum")
                        {
                            // FindIndex returns -1 when the stored string is no longer one of the
                            // field's enum values, which leaves no enum selected.
                            SelectedEnum =
                                item.CurrentField.Enums.FindIndex(e => e == ddata.sourceData.StrData);
                        }
                        else
                        {
                            InitializeSrcData(ddata.sourceData);
                        }
                    }
                    else
                    {
                        SetActionAction(DCS_DataAction.Equal);

                        if (item.CurrentField.FieldType == "enum")
                        {
                            SelectedEnum = item.CurrentField.Enums.FindIndex(e => e == data.StrData);
                        }
                        else
                        {
                            InitializeSrcData(data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks and sets previous field.
        /// </summary>
        /// <param name="current">The current.</param>
        /// <param name="previous">The previous.</param>
        private void CheckAndSetPreviousField(EventTreeViewModelBase current, SmEventFieldViewModel previous)
        {
            // When the user moves to a field of a different event, every collected field value is
            // discarded. DataList only ever holds fields of one event.
            if(current == null || previous == null)
                return;

            string currentEvent = string.Empty;
            if(current is SmEventViewModel)
            {
                var @event = current as SmEventViewModel;
                currentEvent = @event.CurrentEvent.EventName;
            }
            else if(current is SmEventFieldViewModel)
            {
                var field = current as SmEventFieldViewModel;
                var parentEvent = field.Parent as SmEventViewModel;
                if (parentEvent != null && parentEvent.CurrentEvent != null)
                    currentEvent = parentEvent.CurrentEvent.EventName;
            }

            string prevEvent = string.Empty;
            var parentObj = previous.Parent as SmEventViewModel;
            if (parentObj != null && parentObj.CurrentEvent != null)
                prevEvent = parentObj.CurrentEvent.EventName;

            if(currentEvent != prevEvent)
            {
                DataList.Clear();
            }
            else
            {
                // When the user stays in the same event, the previous field's current inputs are
                // written into DataList, keyed by field name.
                SetFieldSource(previous);
            }
            

        }


        /// <summary>
        /// Sets the selected source.
        /// </summary>
        /// <param name="item">The item.</param>
        public void SetSelectedSource(EventTreeViewModelBase item)
        {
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
            if (SelectedItem == null)
                return;

            if(SelectedItem is AsPlcItem)
            {
                var plcItem = SelectedItem as AsPlcItem;
                CurrentDataType = Utility.StringToDcsDataType(plcItem.ValueType);
            }
            else if(SelectedItem is AsCfgItem)
            {
                var cfgItem = SelectedItem as AsCfgItem;
                CurrentDataType = Utility.StringToDcsDataType(cfgItem.ValueType);
            }

            if (CurrentDataType == DCS_DataType.Integer)
            {
                IsNumeral = true;
                MaskType = NumericTextbox.MaskType.Integer;
            }
            else if (CurrentDataType == DCS_DataType.Decimal)
            {
                IsNumeral = true;
                MaskType = NumericTextbox.MaskType.Decimal;
            }
            else
            {
                IsNumeral = false;
                MaskType = NumericTextbox.MaskType.Any;
            }
            EnableSystemData = CurrentDataType == DCS_DataType.String && EnableSourceData;
        }

        /// <summary>
        /// Sets the show textbox.
        /// </summary>
        private void SetShowTextbox()
        {
            if (SelectedItem == null)
                return;

            if(SelectedItem is SmEventFieldViewModel)
            {
                var item = SelectedItem as SmEventFieldViewModel;
                if (item.CurrentField.FieldType == "enum")
                {
                    ShowEnums = true;
                    EnumsList.Clear();
                    foreach (var enm in item.CurrentField.Enums)
                    {
                        EnumsList.Add(enm);
                    }
                    if (EnumsList.Count > 0 && IsCreate)
                    {
                        SelectedEnum = 0;
                    }
                    return;
                }
            }

            if(CurrentDataType == DCS_DataType.Boolean)
            {
                ShowRadioButton = true;
                ShowTextbox = false;
            }
            else
            {
                ShowRadioButton = false;
                ShowTextbox = true;
            }
        }

        /// <summary>
        /// Sets the selected item.
        /// </summary>
        /// <param name="index">The index.</param>
        private void SetSelectedItem(int index)
        {
            // Index -1 clears the selection, then CleanUp always runs. It empties SourceValue,
            // Format, EnumsList and SelectedEnum, so switching the destination item drops any
            // source value the user entered for the previous item.
            if(index == -1)
            {
                SelectedItem = null;
            }
            CleanUp();
            if (IsPlc)
            {
                int i = 0;
                // This walks the list by position instead of indexing it. An index past the end,
                // or -1, leaves SelectedItem as it was (null for -1) and never throws.
                foreach (var plcItem in PlcItemsList)
                {
                    if(i == index)
                    {
                        SelectedItem = plcItem;
                        break;
                    }
                    i += 1;
                }
            }
            else if(IsCfg)
            {
                int i = 0;
                foreach (var cfgItem in CfgItemsList)
                {
                    if (i == index)
                    {
                        SelectedItem = cfgItem;
                        break;
                    }
                    i += 1;
                }
            }
            // SetDataType must run before UpdateSourceList. The source lists are filtered by
            // CurrentDataType, which SetDataType sets here.
            SetDataType();
            UpdateSourceList();
        }

        /// <summary>
        /// Sets the selected source.
        /// </summary>
        /// <param name="index">The index.</param>
        private void SetSelectedSource(int index)
        {
            // Event-data sources are picked from a tree through
            // SetSelectedSource(EventTreeViewModelBase), not by index. An index change here must
            // not overwrite that selection.
            if (IsEventData)
                return;

            if (index == -1)
                SelectedSource = null;
            if(IsPlcItem)
            {
                int i = 0;
                foreach (var pItem in PlcSourceList)
                {
                    if (i == index)
                    {
                        SelectedSource = pItem;
                        break;
                    }
                    i += 1;
                }
            }
            else if(IsCfgItem)
            {
                int i = 0;
                foreach (var pItem in CfgSourceList)
                {
                    if (i == index)
                    {
                        SelectedSource = pItem;
                        break;
                    }
                    i += 1;
                }
            }
        }

        /// <summary>
        /// Gets the source value.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        private AS_Data GetSourceValue(string data)
        {
            // Conversion failures (for example "abc" for an Integer) are swallowed, and an empty
            // string is stored instead of a typed value.
            try
            {
                switch (CurrentDataType)
                {
                    case DCS_DataType.Boolean:
                        // An empty input yields a type-specific default: true for Boolean, 0.0 for
                        // Decimal, 0L for Integer, and an empty string for Character and other
                        // types.
                        if (string.IsNullOrEmpty(data))
                            return new AS_Data(true);
                        return new AS_Data(Convert.ToBoolean(data));

                    case DCS_DataType.Character:
                        if (string.IsNullOrEmpty(data))
                            return new AS_Data(string.Empty);
                        // Only the first character is kept. For example, "xyz" is stored as 'x'.
                        return new AS_Data(Convert.ToChar(data.Substring(0, 1)));
                    case DCS_DataType.Decimal:
                        if (string.IsNullOrEmpty(data))
                            return new AS_Data(0.0D);
                        return new AS_Data(Convert.ToDouble(data));
                    case DCS_DataType.Integer:
                        if (string.IsNullOrEmpty(data))
                            return new AS_Data(0L);
                        return new AS_Data(Convert.ToInt64(data));
                    default:
                        if (string.IsNullOrEmpty(data))
                            return new AS_Data(string.Empty);
                        return new AS_Data(data);
                }
            }
            catch (Exception)
            {

            }
            return new AS_Data(string.Empty);
        }

        /// <summary>
        /// Updates the source list.
        /// </summary>
        private void UpdateSourceList()
        {
            if (IsCfgItem)
            {
                UpdateCfgSourceList();
            }
            else if (IsPlcItem)
            {
                UpdatePlcSourceList();
            }
            else if (IsStaticText)
            {
                SetShowTextbox();
            }
            // System data is offered only for String destinations and only when no enum list is
            // shown. A System Data choice that is no longer allowed is turned off here.
            EnableSystemData = CurrentDataType == DCS_DataType.String && EnableSourceData;
            if (IsSystemData && !EnableSystemData)
            {
                IsSystemData = false;
            }
        }

        /// <summary>
        /// Updates the plc source list.
        /// </summary>
        private void UpdatePlcSourceList()
        {
            // Only items whose ValueType maps to the destination's CurrentDataType are offered, so
            // the source type always matches the destination type.
            PlcSourceList.Clear();
            foreach (var plc in _allPlcItems)
            {
                var dataType = Utility.StringToDcsDataType(plc.ValueType);
                if (dataType == CurrentDataType)
                {
                    PlcSourceList.Add(plc);
                }
            }
        }

        /// <summary>
        /// Updates the CFG source list.
        /// </summary>
        private void UpdateCfgSourceList()
        {
            CfgSourceList.Clear();
            foreach (var plc in _allCfgItems)
            {
                var dataType = Utility.StringToDcsDataType(plc.ValueType);
                if (dataType == CurrentDataType)
                {
                    CfgSourceList.Add(plc);
                }
            }
        }

        /// <summary>
        /// Updates the event data source list.
        /// </summary>
        private void UpdateEventDataSourceList()
        {
            EventSourceList.Clear();
            foreach (var ev in _allEvents)
            {
                // Events without fields are left out, because event data can only be taken from a
                // field.
                if (ev != null && ev.FieldsList != null && ev.FieldsList.Count > 0)
                {
                    EventSourceList.Add(new SmEventViewModel(ev, "Action", false));
                }
            }
        }

        /// <summary>
        /// Cleans up.
        /// </summary>
        private void CleanUp()
        {
            SourceValue = string.Empty;
            Format = string.Empty;
            EnumsList.Clear();
            SelectedEnum = -1;
        }

        /// <summary>
        /// Sets the field source.
        /// </summary>
        /// <param name="field">The field.</param>
        private void SetFieldSource(SmEventFieldViewModel field)
        {
            if (field == null)
                return;

            if (field.CurrentField == null)
                return;

            // Table fields keep their rows in DataList through the entry dialogs, so no single
            // value is built for them here; nor for an enum field with no value chosen, which
            // keeps what it holds. CleanUp still runs in every case.
            if (field.CurrentField.FieldType.ToUpper() != "TABLE" && !(field.CurrentField.FieldType == "enum" && SelectedEnum == -1))
            {
                var dest = new AS_Data(field.FieldName, field.CurrentField.FieldType, DCS_DataObjectType.StaticText);

                var src = field.CurrentField.FieldType == "enum"
                              ? new AS_Data(field.CurrentField.Enums[SelectedEnum])
                              : CreateSrcData();

                var entryData = new AS_DynamicData(dest, src, ActionAction);
                // Each field appears at most once in DataList. An existing entry is replaced in
                // place, so the order of the fields is kept.
                var index = DataList.FindIndex(d => d.Name == field.FieldName);
                if (index != -1)
                {
                    DataList.RemoveAt(index);
                    DataList.Insert(index, entryData);
                }
                else
                {
                    DataList.Add(entryData);
                }
            }

            CleanUp();
        }

        #region ADD FIELDS

        /// <summary>
        /// Determines whether this instance can add entry.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance [can add entry]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanAddEntry()
        {
            return ShowTable;
        }

        /// <summary>
        /// Called when [add entry].
        /// </summary>
        private void OnAddEntry()
        {
            var item = SelectedItem as SmEventFieldViewModel;

            if (item == null)
                return;

            var index = DataList.FindIndex(d => d.Name == item.FieldName);
            if (index == -1)
            {
                // A table field needs a container entry in DataList before its first row is added.
                // GetChildList looks it up by field name when the dialog closes.
                DataList.Add(new AS_Data(item.FieldName, new List<AS_Data>()));
            }
            var dlg = new DCSCustomFieldsDialog();
            var vm = (DCSCustomFieldsViewModel) dlg.DataContext;
            if (vm != null)
            {
                vm.IsCreate = true;
                vm.Parent = SelectedItem as SmEventFieldViewModel;
                vm.Initialize(SystemData, Configuration);
            }

            dlg.Closed += AddFieldsDialog_Closed;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Gets the child list.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <returns></returns>
        private List<AS_Data> GetChildList(SmEventFieldViewModel field)
        {
            if (field == null)
                return null;

            var index = DataList.FindIndex(d => d.Name == field.FieldName);
            if (index != -1)
            {
                return DataList[index].DataList;
            }
            return null;
        }

        /// <summary>
        /// Handles the Closed event of the AddFieldsDialog control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void AddFieldsDialog_Closed(object sender, EventArgs e)
        {
            var dlg = sender as DCSCustomFieldsDialog;
            if (dlg == null)
                return;
            // The handler is removed first so that a reused dialog does not run it twice.
            dlg.Closed -= AddFieldsDialog_Closed;

            if (dlg.DialogResult == null || !dlg.DialogResult.Value)
                return;

            var vm = (DCSCustomFieldsViewModel)dlg.DataContext;
            if (vm != null)
            {
                var list = GetChildList(SelectedItem as SmEventFieldViewModel);
                
                // New rows are added both to the model list and to the grid, so the two stay in
                // the same order.
                if (list != null && vm.CurrentEntry != null)
                {
                    list.Add(vm.CurrentEntry);
                    TableItems.Add(new EntryViewModel(vm.CurrentEntry));
                    OnPropertyChanged("TableItems");
                }
            }
        }


        /// <summary>
        /// Determines whether this instance can edit entry.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance [can edit entry]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanEditEntry()
        {
            // The CanExecute check also caches the grid's checked row into SelectedTableItem,
            // which the edit and delete handlers then use.
            SelectedTableItem = GetSelectedTableItem();
            return SelectedTableItem != null;
        }

        /// <summary>
        /// Called when [edit entry].
        /// </summary>
        private void OnEditEntry()
        {
            if (SelectedTableItem == null)
                return;

            var dlg = new DCSCustomFieldsDialog();
            var vm = (DCSCustomFieldsViewModel) dlg.DataContext;
            if (vm != null)
            {
                vm.IsCreate = false;
                vm.LoadEntry(SelectedTableItem.CurrentEntry);
                vm.Parent = SelectedItem as SmEventFieldViewModel;
                vm.Initialize(SystemData, Configuration);
            }
            dlg.Closed += EditFieldsDialog_Closed;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Handles the Closed event of the EditFieldsDialog control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void EditFieldsDialog_Closed(object sender, EventArgs e)
        {
            var dlg = sender as DCSCustomFieldsDialog;
            if (dlg == null)
                return;
            dlg.Closed -= EditFieldsDialog_Closed;

            if (dlg.DialogResult == null || !dlg.DialogResult.Value)
                return;

            var vm = (DCSCustomFieldsViewModel)dlg.DataContext;
            if (vm != null)
            {
                var list = GetChildList(SelectedItem as SmEventFieldViewModel);

                if (list != null && vm.CurrentEntry != null)
                {
                    var index = list.FindIndex(d => d.db_ID == vm.CurrentEntry.db_ID);
                    var entry = list.FirstOrDefault(d => d.db_ID == vm.CurrentEntry.db_ID);

                    if(entry != null && index != -1)
                    {
                        var item = TableItems.FirstOrDefault(ti => ti.Id == entry.db_ID);
                        if(item != null)
                        {
                            item.Fields.Clear();
                            foreach (var data in vm.CurrentEntry.DataList)
                            {
                                var ds = new AsDataViewModel(data);
                                item.Fields.Add(ds);
                            }
                        }

                        // This replaces the grid row at the model-list index, so it relies on
                        // TableItems and the child list having the same order and count.
                        TableItems.RemoveAt(index);
                        TableItems.Insert(index, item);
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether this instance can delete entry.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance [can delete entry]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanDeleteEntry()
        {
            SelectedTableItem = GetSelectedTableItem();
            return SelectedTableItem != null;
        }

        /// <summary>
        /// Called when [delete entry].
        /// </summary>
        private void OnDeleteEntry()
        {
            if (SelectedTableItem == null)
                return;

            string caption = StringsHelper.LoadLocalizedString("DCS_DeleteConfirmation", CurrentCulture);
            string label = StringsHelper.LoadLocalizedString("DCS_Msg_DeleteItems", CurrentCulture);
            var dlg = new DCSMessageBox();
            var vm = (DCSMessageBoxViewModel)dlg.DataContext;
            if (vm != null)
            {
                vm.Caption = caption;
                vm.Text = label;
            }
            dlg.Closed += DeleteConfirmationDialog_Closed;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Handles the Closed event of the DeleteConfirmationDialog control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void DeleteConfirmationDialog_Closed(object sender, EventArgs e)
        {
            var dlg = sender as DCSMessageBox;
            if (dlg == null)
                return;
            dlg.Closed -= DeleteConfirmationDialog_Closed;

            if (dlg.DialogResult == null || !dlg.DialogResult.Value)
                return;

            RemoveTableItem();
        }

        /// <summary>
        /// Removes the table item.
        /// </summary>
        private void RemoveTableItem()
        {
            var selected = SelectedItem as SmEventFieldViewModel;
            if (selected == null || SelectedTableItem == null)
                return;

            var index = DataList.FindIndex(d => d.Name == selected.FieldName);
            if(index == -1 || SelectedTableItem.CurrentEntry == null)
                return;

            // Rows are matched by db_ID. The grid row is removed before the model row, while
            // DataList[index].DataList[actionIndex] still points to it.
            var actionIndex = DataList[index].DataList.FindIndex(item => item.db_ID == SelectedTableItem.CurrentEntry.db_ID);

            if (actionIndex != -1)
            {
                var item = TableItems.FirstOrDefault(ti => ti.Id == DataList[index].DataList[actionIndex].db_ID);
                if (item != null)
                    TableItems.Remove(item);
                DataList[index].DataList.RemoveAt(actionIndex);
                OnPropertyChanged("TableItems");
            }
        }

        #endregion
        /// <summary>
        /// Determines whether this instance can ok.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can ok; otherwise, <c>false</c>.
        /// </returns>
        private bool CanOk()
        {
            // Editing an existing event action is always allowed. Its values live in DataList
            // rather than in the source radios.
            if (IsEvent && !IsCreate)
                return true;
            // A cfg, PLC or event source needs its item, which the source is made of.
            bool canOk = IsStaticText || (IsCfgItem && SelectedSource is AsCfgItem) || (IsPlcItem && SelectedSource is AsPlcItem) ||
                         (IsEventData && SelectedSource is SmEventFieldViewModel) || IsSystemData;
            return SelectedItem != null && canOk;
        }

        /// <summary>
        /// Called when [ok].
        /// </summary>
        private void OnOk()
        {
            if (SelectedItem == null)
                return;

            if(SelectedItem is SmEventFieldViewModel) 
            {
                // The field currently being edited is saved into DataList first, so it is included
                // when the action is built or updated.
                SetFieldSource(SelectedItem as SmEventFieldViewModel);
            }

            if(!IsCreate)
            {

                bool canClose = false;
                // if updating event field or event selection
                if(SelectedItem is SmEventViewModel || SelectedItem is SmEventFieldViewModel)
                {
                    canClose = UpdateEventAction();
                }
                else
                {
                    canClose = UpdateAction();
                }
                // Set after the update, which may have replaced CurrentAction by a new object.
                CurrentAction.Comments = Comments;
                // The values 508 and 507 are the mediator message IDs posted for an updated and a
                // created action respectively.
                if(canClose)
                    PostMediatorMessage(508, CurrentAction);
                
            }
            else
            {
                if(IsPlc)
                {
                    CurrentAction = CreateActionPlc();
                }
                else if(IsCfg)
                {
                    CurrentAction = CreateActionCfg();
                }
                else if(IsEvent)
                {
                    CurrentAction = CreateActionEvent();
                }

                CurrentAction.Comments = Comments;
                PostMediatorMessage(DCSMediatorMessageDefs.ADD_STM_ACTION_REQ, CurrentAction);
            }
            CleanUp();

            // With "add another" the dialog stays open, so the collected event fields are cleared
            // for the next action.
            if (AddAnother)
                DataList.Clear();
            // This equals !IsCreate || !AddAnother: editing always closes the dialog, and creating
            // closes it unless "add another" is checked.
            if (!IsCreate ||(IsCreate && !AddAnother))
                Accept();
        }

        /// <summary>
        /// Updates the action.
        /// </summary>
        /// <returns></returns>
        private bool UpdateAction()
        {
            var action = CurrentAction;
            if (action == null || CurrentTreeItem == null)
                return false;

            var vmAction = CurrentTreeItem as ActionViewModel;
            if(vmAction == null)
                return false;

            // An existing dynamic action is changed in place. A static action given a non-static
            // source is replaced by a new dynamic action that keeps the same db_ID, and that
            // action is then swapped into its parent list.
            if(CurrentAction is AS_DynamicData)
            {
                var data = CurrentAction as AS_DynamicData;
                data.sourceData = CreateSrcData();
                data.Action = ActionAction;
                return true;
            }
            // A static action stays static, and only the field matching the current input control
            // is updated.
            if (IsStaticText)
            {
                if (ShowRadioButton)
                {
                    CurrentAction.BoolData = BooleanValue;
                }
                else
                {
                    CurrentAction.StrData = SourceValue;
                }
            }
            else
            {
                var id = CurrentAction.db_ID;
                var dest = new AS_Data(action.Name, action.Type, action.ObjectType);
                var src = CreateSrcData();
                var data = new AS_DynamicData(dest, src, ActionAction)
                               {
                                   db_ID = id,
                                   IsDisabled = action.IsDisabled
                               };
                CurrentAction = data;
                vmAction.CurrentAction = CurrentAction;
                UpdateActionOnList(vmAction);
            }
            return true;
        }

        private bool UpdateActionOnList(ActionViewModel vmAction)
        {
            if (vmAction == null || vmAction.CurrentAction == null || vmAction.Parent == null)
                return false;

            var action = vmAction.CurrentAction;
            var parent = vmAction.Parent;

            int index = -1;
            if (parent is StageViewModel)
            {
                var sm = parent as StageViewModel;
                var st = sm.CurrentStage as AS_ActionStage;
                if (st != null)
                {
                    // The action is found by db_ID and replaced at the same position, which keeps
                    // the order of the actions.
                    index = st.ActionList.FindIndex(a => a.db_ID == action.db_ID);
                    if (index != -1)
                    {
                        st.ActionList.RemoveAt(index);
                        st.ActionList.Insert(index, action);
                        return true;
                    }
                }
                return false;
            }
            if (parent is ActionsViewModel)
            {
                var tm = parent as ActionsViewModel;
                var tr = tm.CurrentTransition;
                if (tr != null)
                {
                    index = tr.actionList.FindIndex(a => a.db_ID == action.db_ID);
                    if (index != -1)
                    {
                        tr.actionList.RemoveAt(index);
                        tr.actionList.Insert(index, action);
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Updates the event action.
        /// </summary>
        /// <returns></returns>
        private bool UpdateEventAction()
        {
            if(CurrentAction is AS_Event)
            {
                AsEvent item = null;
                if(SelectedItem is SmEventViewModel)
                {
                    var pitem = SelectedItem as SmEventViewModel;
                    item = pitem.CurrentEvent;
                }
                else if(SelectedItem is SmEventFieldViewModel)
                {
                    var pitem = SelectedItem as SmEventFieldViewModel;
                    var parent = pitem.Parent as SmEventViewModel;
                    if (parent != null)
                    {
                        item = parent.CurrentEvent;
                    }
                }

                if (item == null)
                    return false;

                var action = CurrentAction as AS_Event;

                // The event's whole field list is replaced by what the dialog collected.
                action.EventDataList.Clear();
                action.EventDataList.AddRange(DataList);

                return true;

            }
            return false;
        }

        /// <summary>
        /// Called when [cancel].
        /// </summary>
        private void OnCancel()
        {
            Cancel();
        }

        /// <summary>
        /// Creates the SRC data.
        /// </summary>
        /// <returns></returns>
        private AS_Data CreateSrcData()
        {
            AS_Data data = null;
            switch (CurrentSourceType)
            {
                case DCS_DataObjectType.StaticText:
                    // For a static source, the radio buttons give a boolean value and otherwise
                    // the text is converted to the destination type.
                    data = ShowRadioButton
                               ? new AS_Data(BooleanValue)
                               : GetSourceValue(SourceValue);
                    break;
                case DCS_DataObjectType.Config:
                    var cfgItem = SelectedSource as AsCfgItem;
                    data = CreateCfgData(cfgItem);
                    break;
                case DCS_DataObjectType.Plc:
                    var plcItem = SelectedSource as AsPlcItem;
                    data = CreatePlcData(plcItem);
                    break;
                // If the event-field chain is incomplete, data stays null.
                case DCS_DataObjectType.Event:
                    var eventData = SelectedSource as SmEventFieldViewModel;
                    if (eventData != null)
                    {
                        if (eventData.CurrentField != null)
                        {
                            var parent = eventData.Parent as SmEventViewModel;

                            if (parent != null)
                            {
                                if (parent.CurrentEvent != null)
                                {
                                    var fieldData = new AS_Data(eventData.FieldName, Utility.StringToDcsDataType(eventData.CurrentField.FieldType),
                                        DCS_DataObjectType.Event);
                                    data = new AS_Event(parent.CurrentEvent.EventName, fieldData);
                                }
                            }
                        }
                    }
                    break;
                case DCS_DataObjectType.SystemData:
                    data = CreateSystemData();
                    break;
            }

            return data;
        }

        /// <summary>
        /// Creates the type of the system data.
        /// </summary>
        /// <returns></returns>
        private AS_SystemData CreateSystemData()
        {
            return new AS_SystemData(SystemDataType, Format);
        }

        /// <summary>
        /// Creates the CFG data.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        private AS_Data CreateCfgData(AsCfgItem item)
        {
            if (item == null)
                return null;

            AS_Data data;
            try
            {
                switch (item.ValueType)
                {
                    case "BOOLEAN":
                        // An empty or unparsable default falls back to false, ' ', 0.0 or 0L. A
                        // failed conversion stores an empty string instead of a typed value.
                        var boolValue = !string.IsNullOrEmpty(item.DefaultValue) && Convert.ToBoolean(item.DefaultValue);
                        data = new AS_Data(item.Name, boolValue, DCS_DataObjectType.Config)
                            {IsEditable = item.Editable};
                        break;
                    case "CHAR":
                        var charValue = string.IsNullOrEmpty(item.DefaultValue)
                                            ? ' '
                                            : Convert.ToChar(item.DefaultValue);
                        data = new AS_Data(item.Name, charValue, DCS_DataObjectType.Config)
                        { IsEditable = item.Editable };
                        break;
                    case "DOUBLE":
                        var doubleValue = string.IsNullOrEmpty(item.DefaultValue)
                                            ? 0.0
                                            : Convert.ToDouble(item.DefaultValue);
                        data = new AS_Data(item.Name, doubleValue, DCS_DataObjectType.Config)
                        { IsEditable = item.Editable };
                        break;
                    case "INTEGER":
                        var intValue = string.IsNullOrEmpty(item.DefaultValue)
                                            ? 0L
                                            : Convert.ToInt64(item.DefaultValue);
                        data = new AS_Data(item.Name, intValue, DCS_DataObjectType.Config)
                        { IsEditable = item.Editable };
                        break;
                    default:
                        data = new AS_Data(item.Name, item.DefaultValue, DCS_DataObjectType.Config)
                        { IsEditable = item.Editable };
                        break;
                }
            }
            catch (Exception)
            {
                data = new AS_Data(item.Name, string.Empty, DCS_DataObjectType.Config)
                { IsEditable = item.Editable };
            }

            return data;
        }

        /// <summary>
        /// Creates the PLC data.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        private AS_Data CreatePlcData(AsPlcItem item)
        {
            if (item == null)
                return null;

            AS_Data data;
            switch (item.ValueType)
            {
                case "BOOLEAN":
                    // PLC items have no default value here, so the stored values are placeholders
                    // of the right type and only the name identifies the item.
                    data = new AS_Data(item.Name, false, DCS_DataObjectType.Plc);
                    break;
                case "CHAR":
                    data = new AS_Data(item.Name, '0', DCS_DataObjectType.Plc);
                    break;
                case "DOUBLE":
                    data = new AS_Data(item.Name, 0.0D, DCS_DataObjectType.Plc);
                    break;
                case "INTEGER":
                    data = new AS_Data(item.Name, 0L, DCS_DataObjectType.Plc);
                    break;
                default:
                    data = new AS_Data(item.Name, string.Empty, DCS_DataObjectType.Plc);
                    break;
            }

            return data;
        }

        /// <summary>
        /// Creates the action PLC.
        /// </summary>
        /// <returns></returns>
        private AS_Data CreateActionPlc()
        {
            var item = SelectedItem as AsPlcItem;
            if (item == null)
                return null;

            AS_Data dest = CreatePlcData(item);
            AS_Data src = CreateSrcData();

            return new AS_DynamicData(dest, src, ActionAction);
        }

        /// <summary>
        /// Creates the action CFG.
        /// </summary>
        /// <returns></returns>
        private AS_Data CreateActionCfg()
        {
            var item = SelectedItem as AsCfgItem;
            if (item == null)
                return null;

            AS_Data dest = CreateCfgData(item);
            AS_Data src = CreateSrcData();
            return new AS_DynamicData(dest, src, ActionAction)
                {IsEditable = item.Editable};
        }

        /// <summary>
        /// Creates the action event.
        /// </summary>
        /// <returns></returns>
        private AS_Data CreateActionEvent()
        {
            if (SelectedItem is SmEventViewModel)
            {
                var item = SelectedItem as SmEventViewModel;
                if (item.CurrentEvent != null)
                {
                    // Fields that the event no longer defines are dropped from DataList before the
                    // action is built.
                    ValidateFields(item.CurrentEvent);
                    var srcList = new List<AS_Data>();
                    foreach (var ed in DataList)
                    {
                        srcList.Add(ed);
                    }

                    return new AS_Event(item.CurrentEvent.EventName, srcList)
                        {ObjectType = DCS_DataObjectType.Event};
                }
            }
            else if (SelectedItem is SmEventFieldViewModel)
            {
                var item = SelectedItem as SmEventFieldViewModel;
                var parent = item.Parent as SmEventViewModel;
                if (parent != null)
                {
                    if (parent.CurrentEvent != null)
                    {
                        ValidateFields(parent.CurrentEvent);
                        var srcList = new List<AS_Data>();
                        foreach (var ed in DataList)
                        {
                            srcList.Add(ed);
                        }
                        return new AS_Event(parent.CurrentEvent.EventName, srcList)
                            {ObjectType = DCS_DataObjectType.Event};
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Validates the fields.
        /// </summary>
        /// <param name="item">The item.</param>
        private void ValidateFields(AsEvent item)
        {
            if (item == null || item.FieldsList == null || item.FieldsList.Count == 0)
            {
                DataList.Clear();
                return;
            }
            var removeList = new List<AS_Data>();
            foreach (var data in DataList)
            {
                if (data == null)
                    continue;

                var field = item.FieldsList.FirstOrDefault(d => d.FieldName == data.Name);
                if (field == null)
                {
                    removeList.Add(data);
                }
            }

            foreach (var data in removeList)
            {
                var remData = DataList.FirstOrDefault(d => d.Name == data.Name);
                if (remData != null)
                    DataList.Remove(remData);
            }
        }

        private string GetFormatString()
        {
            // An empty format yields an empty preview. An invalid format makes ToString throw, and
            // the raw format text is shown instead.
            if (string.IsNullOrEmpty(Format))
                return string.Empty;
            try
            {
                switch (SystemDataType)
                {
                    case AS_SystemDataType.Date:
                        return DateTime.Today.ToString(Format);
                    case AS_SystemDataType.DateTime:
                        return DateTime.Now.ToString(Format);
                    case AS_SystemDataType.Guid:
                        // Guid.ToString accepts only N, D, B, P or X. Any other format throws and
                        // falls back to the raw text.
                        return Guid.NewGuid().ToString(Format);
                    case AS_SystemDataType.Time:
                        return DateTime.Now.ToString(Format);
                }
            }
            catch(Exception)
            {
                return Format;
            }
            return Format;
        }

        /// <summary>
        /// Creates the table columns.
        /// </summary>
        /// <param name="item">The item.</param>
        private void CreateTableColumns(SmEventFieldViewModel item)
        {
            if (item == null || item.CurrentField == null || item.CurrentField.Fields.Count == 0)
                return;

            ColumnCollection.Clear();

            // Column i binds to Fields[i], so each row's Fields must be in the same order as the
            // field definitions.
            var index = item.CurrentField.Fields.Select((x, i) => new { Name = x.FieldName, Index = i }).ToArray();

            foreach (var ind in index)
            {

                var binding = new System.Windows.Data.Binding(string.Format("Fields[{0}].DisplayValue", ind.Index));
                ColumnCollection.Add(new System.Windows.Controls.DataGridTextColumn
                                         {
                                             Header = ind.Name, 
                                             Binding = binding,
                                             MinWidth = 100
                                         });
            }
        }

        /// <summary>
        /// Gets the selected table item.
        /// </summary>
        /// <returns></returns>
        private EntryViewModel GetSelectedTableItem()
        {
            if (TableItems == null || TableItems.Count == 0)
                return null;

            // The grid's row is found through the IsSelected flag, not through a bound selection.
            return TableItems.FirstOrDefault(item => item.IsSelected);
        }
        #endregion


        #endregion
    }
}
