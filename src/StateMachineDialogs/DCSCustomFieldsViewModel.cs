/*
 * Backs a dialog that gives each destination field of an event a data source and an action, and
 * collects the results into one AS_Data entry. Initialize loads the unfiltered configuration, PLC
 * and event lists and the destination fields. LoadEntry can preload saved per-field sources into
 * DataList for editing. Choosing a field through SelectedItemIndex first saves the inputs of the
 * field being left into DataList as an AS_DynamicData. It then sets the data type, refilters the
 * source lists to that type and restores the new field's stored source into the flag properties.
 * OnOk saves the current field once more and writes DataList into CurrentEntry before accepting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ASSystemDataHelper;
using ASWpfAppNavigator;
using AS_DynamicCellSUpervisorData;
using WelvaTo.Behavior;
using WelvaTo.StateMachine;
using WelvaTo.Utilities;
using WelvaTo.ViewModels;
using WAIASDCSStringsLibrary;
using WAIASDCSUIManager;

namespace WelvaTo.StateMachineDialogs
{
    public class DCSCustomFieldsViewModel : AsDialogViewModelBase
    {
        /// <summary>
        /// Unfiltered event list from the last snapshot. EventSourceList is rebuilt from it, and
        /// events with no fields are skipped once event data is chosen.
        /// </summary>
        private List<AsEvent> _allEvents = new List<AsEvent>();
        /// <summary>
        /// Unfiltered PLC items. After UpdatePlcSourceList runs, PlcSourceList holds only those
        /// whose value type maps to CurrentDataType.
        /// </summary>
        private List<AsPlcItem> _allPlcItems = new List<AsPlcItem>();
        /// <summary>
        /// Own copy of the configuration items, cleared and refilled by LoadConfiguration.
        /// CfgSourceList is filtered from it by data type.
        /// </summary>
        private readonly List<AsCfgItem> _allCfgItems = new List<AsCfgItem>();

        /// <summary>
        /// Destination fields of the parent's current field, in order. SelectedItemIndex counts
        /// positions in this collection.
        /// </summary>
        private ObservableCollection<AsEventField> _fieldsList = new ObservableCollection<AsEventField>();

        public ObservableCollection<AsEventField> FieldsList
        {
            get { return _fieldsList; }
            set
            {
                _fieldsList = value;
                OnPropertyChanged("FieldsList");
            }
        }

        private int _selectedItemIndex = -1;

        public int SelectedItemIndex
        {
            get { return _selectedItemIndex; }
            set
            {
                // The index is stored before SetSelectedItem runs, because SetSelectedItem reads
                // SelectedItemIndex to decide whether to save the field being left.
                _selectedItemIndex = value;
                OnPropertyChanged("SelectedItemIndex");
                SetSelectedItem(_selectedItemIndex);
            }
        }

        private int _selectedSourceIndex = -1;

        public int SelectedSourceIndex
        {
            get { return _selectedSourceIndex; }
            set
            {
                // Position in PlcSourceList or CfgSourceList, whichever source type is active.
                // SetSelectedSource turns it into an item and ignores it while event data is
                // chosen.
                _selectedSourceIndex = value;
                OnPropertyChanged("SelectedSourceIndex");
                SetSelectedSource(_selectedSourceIndex);
            }
        }

        private ObservableCollection<AsPlcItem> _plcSourceList = new ObservableCollection<AsPlcItem>();

        public ObservableCollection<AsPlcItem> PlcSourceList
        {
            get { return _plcSourceList; }
            set
            {
                _plcSourceList = value;
                OnPropertyChanged("PlcSourceList");
            }
        }

        private ObservableCollection<AsCfgItem> _cfgSourceList = new ObservableCollection<AsCfgItem>();

        public ObservableCollection<AsCfgItem> CfgSourceList
        {
            get { return _cfgSourceList; }
            set
            {
                _cfgSourceList = value;
                OnPropertyChanged("CfgSourceList");
            }
        }

        private ObservableCollection<SmEventViewModel> _eventSourceList = new ObservableCollection<SmEventViewModel>();

        public ObservableCollection<SmEventViewModel> EventSourceList
        {
            get { return _eventSourceList; }
            set
            {
                _eventSourceList = value;
                OnPropertyChanged("EventSourceList");
            }
        }

        #region Source Selections

        private bool _isStaticText;

        public bool IsStaticText
        {
            get { return _isStaticText; }
            set
            {
                _isStaticText = value;
                // The five source flags form a radio group: setting one true sets the other four
                // false. Their setters, seeing false, only store and notify, so the chain ends
                // after one level. Setting a flag false selects nothing else and leaves
                // CurrentSourceType as it was.
                if (_isStaticText)
                {
                    IsCfgItem = false;
                    IsPlcItem = false;
                    IsEventData = false;
                    IsSystemData = false;
                    CurrentSourceType = DCS_DataObjectType.StaticText;
                    // Whether a textbox or radio buttons are shown depends on CurrentDataType, so
                    // the right control appears only once SetDataType has run for the selected
                    // field.
                    SetShowTextbox();
                }
                OnPropertyChanged("IsStaticText");
            }
        }

        private bool _isCfgItem;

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
                    CurrentSourceType = DCS_DataObjectType.CfgItem;
                    // Refills CfgSourceList with only the items whose type matches the current
                    // destination field.
                    UpdateCfgSourceList();
                }
                OnPropertyChanged("IsCfgItem");
            }
        }

        private bool _isPlcItem;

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
                    CurrentSourceType = DCS_DataObjectType.PlcItem;
                    UpdatePlcSourceList();
                }
                OnPropertyChanged("IsPlcItem");
            }
        }

        private bool _isEventData;

        public bool IsEventData
        {
            get{ return _isEventData; }
            set
            {
                _isEventData = value;
                if (_isEventData)
                {
                    IsStaticText = false;
                    IsCfgItem = false;
                    IsPlcItem = false;
                    IsSystemData = false;
                    CurrentSourceType = DCS_DataObjectType.EventData;
                    // Rebuilds the event tree with new view models. This collapses any expanded
                    // event and drops events without fields.
                    UpdateEventDataSourceList();
                }
                OnPropertyChanged("IsEventData");
            }
        }

        private bool _isSystemData;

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
                    // No list is refreshed here; a system source is built only from SystemDataType
                    // and Format.
                    CurrentSourceType = DCS_DataObjectType.System;
                }
                OnPropertyChanged("IsSystemData");
            }
        }

        /// <summary>
        /// True only while the destination field is a string. UpdateSourceList clears IsSystemData
        /// whenever this turns false.
        /// </summary>
        private bool _enableSystemData;

        public bool EnableSystemData
        {
            get { return _enableSystemData; }
            set
            {
                _enableSystemData = value;
                OnPropertyChanged("EnableSystemData");
            }
        }

        #endregion

        #region StaticText

        /// <summary>
        /// Raw text typed for a static source. GetSourceValue parses it by CurrentDataType when the
        /// field is saved.
        /// </summary>
        private string _sourceValue;

        public string SourceValue
        {
            get { return _sourceValue; }
            set
            {
                _sourceValue = value;
                OnPropertyChanged("SourceValue");
            }
        }

        private bool _booleanValue;

        public bool BooleanValue
        {
            get { return _booleanValue; }
            set
            {
                _booleanValue = value;
                // BooleanValue and BooleanFalseValue form a pair: setting one true sets the other
                // false. SelectedSource then holds the boxed BooleanValue. For example,
                // BooleanFalseValue = true runs BooleanValue = false, which leaves SelectedSource
                // as false.
                if (_booleanValue)
                {
                    BooleanFalseValue = false;
                }
                OnPropertyChanged("BooleanValue");
                SelectedSource = _booleanValue;
            }
        }

        private bool _booleanFalseValue;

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
                // Reads BooleanValue rather than its own field, so SelectedSource always carries
                // the state of the true button.
                SelectedSource = BooleanValue;
            }
        }
        #endregion

        private bool _showTextbox;

        public bool ShowTextbox
        {
            get { return _showTextbox; }
            set
            {
                _showTextbox = value;
                OnPropertyChanged("ShowTextbox");
            }
        }

        private bool _showRadioButton;

        public bool ShowRadioButton
        {
            get { return _showRadioButton; }
            set
            {
                _showRadioButton = value;
                OnPropertyChanged("ShowRadioButton");
            }
        }

        

        #region Action Action

        private bool _isEq;

        public bool IsEq
        {
            get { return _isEq; }
            set
            {
                _isEq = value;
                // The action flags use the same radio-group pattern as the source flags.
                // DataAction changes only when a flag is set true.
                if (_isEq)
                {
                    IsPlusEq = false;
                    IsMinusEq = false;
                    IsIncrement = false;
                    IsDecrement = false;
                    DataAction = DCS_DataAction.Equals;
                }
                OnPropertyChanged("IsEq");
            }
        }

        private bool _isPlusEq;

        public bool IsPlusEq
        {
            get { return _isPlusEq; }
            set
            {
                _isPlusEq = value;
                if (_isPlusEq)
                {
                    IsEq = false;
                    IsMinusEq = false;
                    IsIncrement = false;
                    IsDecrement = false;
                    DataAction = DCS_DataAction.PlusEquals;
                }
                OnPropertyChanged("IsPlusEq");
            }
        }

        private bool _isMinusEq;

        public bool IsMinusEq
        {
            get { return _isMinusEq; }
            set
            {
                _isMinusEq = value;
                if (_isMinusEq)
                {
                    IsEq = false;
                    IsPlusEq = false;
                    IsIncrement = false;
                    IsDecrement = false;
                    DataAction = DCS_DataAction.MinusEquals;
                }
                OnPropertyChanged("IsMinusEq");
            }
        }

        private bool _isIncrement;

        public bool IsIncrement
        {
            get { return _isIncrement; }
            set
            {
                _isIncrement = value;
                if (_isIncrement)
                {
                    IsEq = false;
                    IsPlusEq = false;
                    IsMinusEq = false;
                    IsDecrement = false;
                    DataAction = DCS_DataAction.Increment;
                }
                OnPropertyChanged("IsIncrement");
            }
        }

        private bool _isDecrement;

        public bool IsDecrement
        {
            get { return _isDecrement; }
            set
            {
                _isDecrement = value;
                if (_isDecrement)
                {
                    IsEq = false;
                    IsPlusEq = false;
                    IsMinusEq = false;
                    IsIncrement = false;
                    DataAction = DCS_DataAction.Decrement;
                }
                OnPropertyChanged("IsDecrement");
            }
        }

        #endregion

        /// <summary>
        /// Set by SetDataType, together with MaskType, for integer and decimal fields.
        /// </summary>
        private bool _isNumeral;

        public bool IsNumeral
        {
            get { return _isNumeral; }
            set
            {
                _isNumeral = value;
                OnPropertyChanged("IsNumeral");
            }
        }

        #region System data

        private bool _isDateTime;

        public bool IsDateTime
        {
            get { return _isDateTime; }
            set
            {
                _isDateTime = value;
                // Choosing a system type clears Format, so a format typed for one type is not kept
                // for the other. For this reason InitializeSrcData sets the flag before it
                // restores Format.
                if (_isDateTime)
                {
                    IsGuid = false;
                    SystemDataType = AS_SystemDataType.DateTime;
                    Format = string.Empty;
                }
                OnPropertyChanged("IsDateTime");
            }
        }

        private bool _isGuid;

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

        private string _format;

        public string Format
        {
            get { return _format; }
            set
            {
                _format = value;
                OnPropertyChanged("Format");
                // FormatString is computed on each read, so its change is raised together with
                // every change to Format.
                OnPropertyChanged("FormatString");
            }
        }

        /// <summary>
        /// Preview produced by GetFormatString: Format applied to the current time or to a new
        /// guid.
        /// </summary>
        public string FormatString
        {
            get { return GetFormatString(); }
        }

        #endregion

        /// <summary>
        /// The entry being edited, or in create mode the entry that OnOk builds.
        /// </summary>
        public AS_Data CurrentEntry{ get; set; }

        /// <summary>
        /// Action stored with each saved field. Only the action flag setters change it.
        /// </summary>
        public DCS_DataAction DataAction { get; set; }

        /// <summary>
        /// Selects the branch taken in CreateSrcData. It is set by the source flag setters and by
        /// InitializeSrcData.
        /// </summary>
        public DCS_DataObjectType CurrentSourceType { get; set; }

        /// <summary>
        /// Type of the selected destination field, set by SetDataType. It drives list filtering,
        /// the textbox mask and parsing in GetSourceValue.
        /// </summary>
        public DCS_DataType CurrentDataType { get; set; }

        public object SelectedItem { get; set; }

        /// <summary>
        /// The chosen source is an AsCfgItem, an AsPlcItem, an SmEventFieldViewModel or a boxed
        /// bool from the boolean buttons. CanOk and CreateSrcData check its runtime type.
        /// </summary>
        public object SelectedSource { get; set; }

        public AS_SystemDataType SystemDataType { get; set; }

        public SmEventFieldViewModel Parent { get; set; }

        #region Instance

        /// <summary>
        /// Last constructed instance. The constructor overwrites it, so Instance() returns the most
        /// recently created dialog model.
        /// </summary>
        private static DCSCustomFieldsViewModel _self;

        private bool _removeFromQueueSrc;

        /// <summary>
        /// Working list with one entry per destination field, matched by Name. SetFieldSource
        /// replaces entries in place, and SetSelectedItem reads them back through
        /// PopulateFieldSource.
        /// </summary>
        public List<AS_Data> DataList { get; set; }

        /// <summary>
        /// Passed into AS_Event when an event field is the source, and restored from a saved
        /// AS_Event.
        /// </summary>
        public bool RemoveFromQueueSrc
        {
            get { return _removeFromQueueSrc; }
            set
            {
                _removeFromQueueSrc = value;
                OnPropertyChanged("RemoveFromQueueSrc");
            }
        }

        /// <summary>
        /// Input mask for the source textbox, chosen by SetDataType from the field's data type.
        /// </summary>
        private Behavior.NumericTextbox.MaskType _maskType;
        public Behavior.NumericTextbox.MaskType MaskType
        {
            get { return _maskType; }
            set
            {
                _maskType = value;
                OnPropertyChanged("MaskType");
            }
        }

        public static DCSCustomFieldsViewModel Instance()
        {
            // Creates an instance only when none has been constructed yet; otherwise it returns
            // the stored one.
            return _self ?? (_self = new DCSCustomFieldsViewModel());
        }
        #endregion

        #region Strings

        public string DialogOk { get; set; }
        public string DialogCancel { get; set; }
        public string ActionType { get; set; }
        public string ActionActionTitle { get; set; }
        public string DestinationData { get; set; }
        public string SourceType { get; set; }
        public string SourceData { get; set; }
        public string RemoveEvents { get; set; }
        public string AddAnotherTitle { get; set; }
        public string StringTitle { get; set; }
        public string FormatTitle { get; set; }

        #endregion

        #region Commands

        public RelayCommand OkCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }

        #endregion

        #region Constructors

        public DCSCustomFieldsViewModel() : base("", Utility.GetLanguageCode(), true)
        {
            _self = this;

            // IsCreate must be set before LoadStrings, which picks the add or edit caption from
            // it. BooleanValue = true also sets SelectedSource to true.
            IsCreate = true;
            SourceValue = string.Empty;
            BooleanValue = true;
            Format = string.Empty;
            DataList = new List<AS_Data>();
            LoadStrings();
            // The OK command is enabled by CanOk, so it stays disabled until a field and a usable
            // source are chosen.
            OkCommand = new RelayCommand(p => OnOk(), p => CanOk());
            CancelCommand = new RelayCommand(p => OnCancel());
        }
        #endregion

        private void LoadStrings()
        {
            // With no culture, none of the strings are loaded and all of them stay null.
            if (CurrentCulture == null) return;

            Caption = IsCreate
                ? StringsHelper.LoadLocalizedString("DCS_AddEntry2", CurrentCulture)
                : StringsHelper.LoadLocalizedString("DCS_EditEntry2", CurrentCulture);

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

            // The string properties are plain auto-properties, so their change notifications are
            // raised by hand here.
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
        }

        #region Initialization


        public void Initialize(AsSystemSnapshot ent, List<AsCfgItem> configItems)
        {
            // The lists are loaded before the early return, so they are filled even when no parent
            // field is set.
            LoadConfiguration(configItems);
            LoadSystemSnapshot(ent);

            if (Parent == null || Parent.CurrentField == null) return;

            // FieldsList is cleared and refilled rather than replaced, which keeps the same
            // collection object.
            FieldsList.Clear();
            foreach (var item in Parent.CurrentField.Fields)
            {
                FieldsList.Add(item);
            }
            // Select the first item in the list, if is Create.
            if (IsCreate)
            {
                // Order matters: the source, action and system-type defaults are set before
                // SelectedItemIndex = 0 runs SetSelectedItem, which then sets the data type and
                // shows the textbox or radio buttons for the first field. With an empty FieldsList
                // nothing matches and SelectedItem stays null. In edit mode no field is selected
                // here.
                IsEq = true;
                IsStaticText = true;
                IsDateTime = true;
                SelectedItemIndex = 0;
            }
        }

        /// <summary>
        /// The snapshot lists are kept by reference, and later filtering reads from them; the
        /// bound lists are refilled from them.
        /// </summary>
        private void LoadSystemSnapshot(AsSystemSnapshot ent)
        {
            // A null snapshot leaves the previous lists untouched.
            if(ent == null) return;
            PlcSourceList.Clear();
            EventSourceList.Clear();
            _allEvents = ent.Events;
            _allPlcItems = ent.PlcItems;

            foreach(var item in _allPlcItems)
            {
                PlcSourceList.Add(item);
            }
            foreach (var item in _allEvents)
            {
                // Every event is wrapped here, even events without fields.
                // UpdateEventDataSourceList filters those out later.
                EventSourceList.Add(new SmEventViewModel(item, "Entry", false));
            }
        }

        private void LoadConfiguration(IEnumerable<AsCfgItem> ent)
        {
            // A null input keeps the previous configuration lists.
            if (ent == null) return;
            _allCfgItems.Clear();
            // The items are copied into the class's own list.
            _allCfgItems.AddRange(ent);
            CfgSourceList.Clear();
            foreach (var item in _allCfgItems)
            {
                CfgSourceList.Add(item);
            }
        }
        #endregion

        #region Command Methods

        /// <summary>
        /// OK needs both a destination field and a chosen source type; a cfg, PLC or event choice
        /// also needs its item, which the source is made of.
        /// </summary>
        private bool CanOk()
        {
            // Static text and system data need no item; for static text, SelectedSource may be a
            // bool and is not checked. An event source must be a field node, and only
            // SetSelectedSource(EventTreeViewModelBase) supplies one.
            var sourceOk = IsStaticText || (IsCfgItem && SelectedSource is AsCfgItem) || (IsPlcItem && SelectedSource is AsPlcItem) ||
                        (IsEventData && SelectedSource is SmEventFieldViewModel) || IsSystemData;

            return SelectedItem != null && sourceOk;
        }

        private void OnOk()
        {
            if (SelectedItem == null) return;
            // Saves the source of the field on screen. SetSelectedItem saves a field only when the
            // user moves to another one.
            SetFieldSource(SelectedItem as AsEventField);
            if (!IsCreate)
            {
                // In edit mode the existing entry object's DataList is emptied and refilled, so
                // anything holding CurrentEntry sees the new contents.
                CurrentEntry.DataList.Clear();
                CurrentEntry.DataList.AddRange(DataList);
            }
            else
            {
                // In create mode a new entry named "Entry" is built around DataList.
                CurrentEntry = new AS_Data("Entry", DataList) { ObjectType = DCS_DataObjectType.StaticText};
            }
            Accept();
        }

        private void OnCancel()
        {
            Cancel();
        }
        #endregion

        #region Helpers

        private AS_Data CreateSrcData()
        {
            AS_Data srcData = null;
            // A source type not handled here gives null, and SetFieldSource still stores that null
            // as the source.
            switch (CurrentSourceType)
            {
                case DCS_DataObjectType.StaticText:
                    // A boolean field shows radio buttons, so its value comes from BooleanValue.
                    // Any other field parses the textbox text.
                    switch (ShowRadioButton)
                    {
                        case true:
                            srcData = new AS_Data(BooleanValue);
                            break;
                        default:
                            srcData = GetSourceValue(SourceValue);
                            break;
                    }
                    break;
                case DCS_DataObjectType.CfgItem:
                    var cfgItem = SelectedSource as AsCfgItem;
                    srcData = CreateCfgData(cfgItem);
                    break;
                case DCS_DataObjectType.PlcItem:
                    var plcItem = SelectedSource as AsPlcItem;
                    srcData = CreatePlcData(plcItem);
                    break;
                case DCS_DataObjectType.EventData:
                    var srcEvent = SelectedSource as SmEventFieldViewModel;
                    // Both the field node and its parent event must carry data; otherwise srcData
                    // stays null.
                    if (srcEvent != null && srcEvent.CurrentField != null)
                    {
                        var parent = srcEvent.Parent as SmEventViewModel;
                        if (parent != null && parent.CurrentEvent != null)
                        {
                            // The field's type string is mapped to a DCS type. The AS_Event
                            // carries the event name and the remove-from-queue flag.
                            var data = new AS_Data(srcEvent.FieldName, Utility.StringToDcsDataType(srcEvent.CurrentField.FieldType), DCS_DataObjectType.EventData);
                            srcData = new AS_Event(parent.CurrentEvent.EventName, RemoveFromQueueSrc, data);
                        }
                    }
                    break; 
                case DCS_DataObjectType.System:
                    srcData = CreateSystemData();
                    break;
            }
            return srcData;
        }

        private AS_SystemData CreateSystemData()
        {
            return new AS_SystemData(SystemDataType, Format);
        }

        private AS_Data CreateCfgData(AsCfgItem item)
        {
            if (item == null) return null;
            AS_Data data;
            // Any conversion failure falls to the catch, which keeps the name and the editable
            // flag but stores an empty string.
            try
            {
                switch (item.ValueType)
                {
                    case "BOOLEAN":
                        // An empty default gives false. Otherwise Convert.ToBoolean accepts only
                        // true or false text in any case, so "1" throws and ends in the catch.
                        var bVal = !string.IsNullOrEmpty(item.DefaultValue) && Convert.ToBoolean(item.DefaultValue);
                        data = new AS_Data(item.Name, bVal, DCS_DataObjectType.CfgItem) { IsEditable = item.Editable };
                        break;
                    case "CHAR":
                        // Convert.ToChar on a string needs exactly one character: "Y" gives 'Y',
                        // while "YES" throws and reaches the catch. An empty default gives a
                        // space.
                        var cVal = string.IsNullOrEmpty(item.DefaultValue)
                                       ? ' '
                                       : Convert.ToChar(item.DefaultValue);
                        data = new AS_Data(item.Name, cVal, DCS_DataObjectType.CfgItem) { IsEditable = item.Editable };
                        break;
                    case "DOUBLE":
                        // Convert uses the current culture, so "1.5" parses to 1.5 only where the
                        // point is the decimal separator.
                        var dVal = string.IsNullOrEmpty(item.DefaultValue) ? 0 : Convert.ToDouble(item.DefaultValue);
                        data = new AS_Data(item.Name, dVal, DCS_DataObjectType.CfgItem) { IsEditable = item.Editable };
                        break;
                    case "INTEGER":
                        // "42" gives 42 as a long, while "4.2" throws and ends in the catch.
                        var iVal = string.IsNullOrEmpty(item.DefaultValue) ? 0 : Convert.ToInt64(item.DefaultValue);
                        data = new AS_Data(item.Name, iVal, DCS_DataObjectType.CfgItem) { IsEditable = item.Editable };
                        break;
                    default:
                        // Unknown value types keep the default text unchanged.
                        data = new AS_Data(item.Name, item.DefaultValue, DCS_DataObjectType.CfgItem) { IsEditable = item.Editable };
                        break;
                }
            }
            catch (Exception)
            {
                data = new AS_Data(item.Name, string.Empty, DCS_DataObjectType.CfgItem) { IsEditable = item.Editable };
            }
            return data;
        }

        /// <summary>
        /// No value is read from the PLC item. Each type gets a zero value instead, and CHAR uses
        /// the character '0'.
        /// </summary>
        private AS_Data CreatePlcData(AsPlcItem item)
        {
            if (item == null) return null;
            AS_Data data;
            switch (item.ValueType)
            {
                case "BOOLEAN":
                    data = new AS_Data(item.Name, false, DCS_DataObjectType.PlcItem);
                    break;
                case "CHAR":
                    data = new AS_Data(item.Name, '0', DCS_DataObjectType.PlcItem);
                    break;
                case "DOUBLE":
                    data = new AS_Data(item.Name, 0d, DCS_DataObjectType.PlcItem);
                    break;
                case "INTEGER":
                    data = new AS_Data(item.Name, (long)0, DCS_DataObjectType.PlcItem);
                    break;
                default:
                    data = new AS_Data(item.Name, string.Empty, DCS_DataObjectType.PlcItem);
                    break;
            }
            return data;
        }

        /// <summary>
        /// Order matters here. Before the loop SelectedItem still points to the field being left, so
        /// its source is saved into DataList before SelectedItem moves to the new index. Only after
        /// that are the data type, the source lists and the stored source of the new field loaded.
        /// Moving the save after the loop would store the old field's inputs under the new field's
        /// name.
        /// </summary>
        private void SetSelectedItem(int index)
        {
            // With -1, SelectedItem is cleared first and the guard below then sees the stored -1,
            // so the inputs of the field being left are not saved.
            if (index == -1)
            {
                SelectedItem = null;
            }
            if (SelectedItemIndex != -1)
            {
                SetFieldSource(SelectedItem as AsEventField);
            }
            // If the index is past the end of FieldsList, no item matches and SelectedItem keeps
            // the field just saved.
            var i = 0;
            foreach (var item in FieldsList)
            {
                if (i == index)
                {
                    SelectedItem = item;
                    break;
                }
                i++;
            }
            SetDataType();
            // The source lists must be refiltered before PopulateFieldSource runs, because it
            // looks up the stored source in them.
            UpdateSourceList();
            var thisField = SelectedItem as AsEventField;
            if (thisField != null)
            {
                // Only the first matching entry is passed in; PopulateFieldSource then applies
                // every entry with that name.
                var result = DataList.FirstOrDefault(d => d.Name == thisField.FieldName);
                PopulateFieldSource(result);
            }
        }

        /// <summary>
        /// Called with tree nodes. Only field nodes count as a source, so choosing an event node
        /// clears the selection and disables OK.
        /// </summary>
        public void SetSelectedSource(EventTreeViewModelBase item)
        {
            if(item is SmEventFieldViewModel)
                SelectedSource = item;
            else 
                SelectedSource = null;
        }

        private void SetDataType()
        {
            if (SelectedItem == null) return;
            // A SelectedItem that is not a field leaves CurrentDataType unchanged, and the mask
            // below then follows that earlier type.
            if (SelectedItem is AsEventField)
            {
                var asEventField = SelectedItem as AsEventField;
                CurrentDataType = Utility.StringToDcsDataType(asEventField.FieldType);
            }


            // Integer and decimal fields get a numeric mask; every other type allows any text.
            if (CurrentDataType == DCS_DataType.Integer)
            {
                IsNumeral = true;
                MaskType = Behavior.NumericTextbox.MaskType.Integer;
            }
            else if (CurrentDataType == DCS_DataType.Decimal)
            {
                IsNumeral = true;
                MaskType = Behavior.NumericTextbox.MaskType.Decimal;
            }
            else
            {
                IsNumeral = false;
                MaskType = Behavior.NumericTextbox.MaskType.Any;
            }

            EnableSystemData = CurrentDataType == DCS_DataType.String;
        }

        private void SetShowTextbox()
        {
            if (CurrentDataType == DCS_DataType.Boolean)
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

        private void SetSelectedSource(int index)
        {
            // Event sources come from the tree through the other overload, so index changes are
            // ignored while event data is chosen.
            if (IsEventData) return;
            // -1 clears the source, while an index past the end of the list keeps the previous
            // one.
            if (index == -1)
            {
                SelectedSource = null;
            }
            var i = 0;
            // While static text or system data is chosen, an index changes nothing.
            if (IsPlcItem)
            {
                i = 0;
                foreach (var item in PlcSourceList)
                {
                    if (i == index)
                    {
                        SelectedSource = item;
                        break;
                    }
                    i++;
                }
            }
            else if (IsCfgItem)
            {
                i = 0;
                foreach (var item in CfgSourceList)
                {
                    if (i == index)
                    {
                        SelectedSource = item;
                        break;
                    }
                    i++;
                }
            }
        }

        private AS_Data GetSourceValue(string data)
        {
            try
            {
                // Empty text gives a default per type: true for boolean, an empty string for char,
                // and 0 for decimal and integer. Char keeps only the first character, so "abc"
                // gives 'a'.
                switch (CurrentDataType)
                {
                    case DCS_DataType.Boolean:
                        return (string.IsNullOrEmpty(data))
                                   ? new AS_Data(true)
                                   : new AS_Data(Convert.ToBoolean(data));
                    case DCS_DataType.Char:
                        return string.IsNullOrEmpty(data)
                                   ? new AS_Data(string.Empty)
                                   : new AS_Data(Convert.ToChar(data.Substring(0, 1)));
                    case DCS_DataType.Decimal:
                        return string.IsNullOrEmpty(data) ? new AS_Data(0d) : new AS_Data(Convert.ToDouble(data));
                    case DCS_DataType.Integer:
                        return string.IsNullOrEmpty(data) ? new AS_Data(0L) : new AS_Data(Convert.ToInt64(data));
                    default:
                        return string.IsNullOrEmpty(data) ? new AS_Data(string.Empty) : new AS_Data(data);
                }
            }
            catch (Exception)
            {
                return new AS_Data(string.Empty);
            }
        }

        private void UpdateSourceList()
        {
            // Only the list of the active source type is refiltered. With static text chosen, the
            // textbox or radio buttons are picked again for the new type instead.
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
            // Clearing IsSystemData selects no other source and leaves CurrentSourceType at
            // System, so CanOk returns false until the user picks a source.
            EnableSystemData = CurrentDataType == DCS_DataType.String;

            // Reset IsSystemData if not enabled.
            if (IsSystemData && !EnableSystemData) IsSystemData = false;
        }

        private void UpdatePlcSourceList()
        {
            // The bound list is cleared, so earlier positions in it no longer hold.
            // InitializeSrcData recomputes the position after filtering.
            PlcSourceList.Clear();
            foreach (var item in _allPlcItems)
            {
                // An item is kept only when its value-type string maps to the same DCS type as the
                // destination field.
                var dt = Utility.StringToDcsDataType(item.ValueType);
                if (dt == CurrentDataType)
                {
                    PlcSourceList.Add(item);
                }
            }
        }

        private void UpdateCfgSourceList()
        {
            CfgSourceList.Clear();
            foreach (var item in _allCfgItems)
            {
                var dt = Utility.StringToDcsDataType(item.ValueType);
                if (dt == CurrentDataType)
                {
                    CfgSourceList.Add(item);
                }
            }
        }

        private void UpdateEventDataSourceList()
        {
            EventSourceList.Clear();
            foreach (var item in _allEvents)
            {
                // Null events and events without fields are skipped, since they offer no field to
                // select.
                if (item == null || item.FieldsList == null || item.FieldsList.Count <= 0) continue;
                EventSourceList.Add(new SmEventViewModel(item, "Entry", false));
            }
        }

        private string GetFormatString()
        {
            if (string.IsNullOrEmpty(Format)) return string.Empty;
            string val;
            try
            {
                // Date uses today at midnight, while DateTime and Time use the current moment. A
                // guid preview is a new guid each time FormatString is read; for example, "N"
                // gives 32 hex digits.
                switch (SystemDataType)
                {
                    case AS_SystemDataType.Date:
                        val = DateTime.Today.ToString(Format);
                        break;
                    case AS_SystemDataType.DateTime:
                        val = DateTime.Now.ToString(Format);
                        break;
                    case AS_SystemDataType.Guid:
                        val = Guid.NewGuid().ToString(Format);
                        break;
                    case AS_SystemDataType.Time:
                        val = DateTime.Now.ToString(Format);
                        break;
                    // Other system types show the format text itself.
                    default:
                        return Format;
                }
            }
            catch (Exception)
            {
                // An invalid format, such as "yyyy" for a guid, throws FormatException, and the
                // text is then shown unchanged.
                val = Format;
            }
            return val;
        }

        #endregion

        #region Src Methods

        private void SetFieldSource(AsEventField field)
        {
            if (field == null) return;
            // The destination keeps the field's name and type string. The source is built from the
            // inputs currently on screen.
            var dest = new AS_Data(field.FieldName, field.FieldType, DCS_DataObjectType.StaticText);
            var src = CreateSrcData();
            var data = new AS_DynamicData(dest, src, DataAction);
            // Matching by name keeps one entry per field: a second save replaces the first at the
            // same position instead of appending.
            var index = DataList.FindIndex(d => d.Name == field.FieldName);
            if (index != -1)
            {
                DataList.RemoveAt(index);
                DataList.Insert(index, data);
            }
            else
            {
                DataList.Add(data);
            }
            // Reset textbox data.
            SourceValue = string.Empty;
            // With both cleared, the next field starts blank unless PopulateFieldSource restores
            // its stored values.
            Format = string.Empty;
        }

        public void LoadEntry(AS_Data entry)
        {
            // An entry without data is ignored, and the caption and CurrentEntry stay unchanged.
            if (entry == null || entry.DataList == null || entry.DataList.Count == 0) return;

            // IsCreate is not changed here. OnOk updates CurrentEntry in place only when IsCreate
            // is false; otherwise it builds a new entry.
            Caption = StringsHelper.LoadLocalizedString("DCS_EditEntry2", CurrentCulture);
            CurrentEntry = entry;
            // Entries are appended to DataList rather than replacing it. They must be present
            // before a field is selected, or SetSelectedItem cannot restore them.
            foreach (var item in CurrentEntry.DataList)
            {
                DataList.Add(item);
            }
        }

        private void PopulateFieldSource(AS_Data item)
        {
            if (item == null) return;
            // Every entry with the same name is applied in turn, so the last one decides the final
            // state.
            foreach (var data in DataList)
            {
                if (data.Name == item.Name)
                {
                    if (data is AS_DynamicData)
                    {
                        var dData = data as AS_DynamicData;
                        SetActionAction(dData.Action);
                        InitializeSrcData(dData.sourceData);
                    }
                    else
                    {
                        // A plain AS_Data entry is treated as its own source, with the Equals
                        // action.
                        SetActionAction(DCS_DataAction.Equals);
                        InitializeSrcData(data);
                    }
                }
            }
        }

        private void SetActionAction(DCS_DataAction action)
        {
            // An unknown action leaves the action flags and DataAction as they were.
            switch (action)
            {
                case DCS_DataAction.Equals:
                    IsEq = true;
                    break;
                case DCS_DataAction.PlusEquals:
                    IsPlusEq = true;
                    break;
                case DCS_DataAction.MinusEquals:
                    IsMinusEq = true;
                    break;
                case DCS_DataAction.Increment:
                    IsIncrement = true;
                    break;
                case DCS_DataAction.Decrement:
                    IsDecrement = true;
                    break;
                default:
                    break;
            }
        }

        private void InitializeSrcData(AS_Data srcData)
        {
            if (srcData == null) return;
            // Each branch first sets its source-type flag, whose setter refilters or rebuilds the
            // list that the lookup below searches.
            switch (srcData.ObjectType)
            {
                case DCS_DataObjectType.PlcItem:
                    IsPlcItem = true;
                    // A stored item whose type no longer matches the field is not in the filtered
                    // list, so the selection is cleared.
                    var plcItem = PlcSourceList.FirstOrDefault(item => item.Name == srcData.Name);
                    if (plcItem != null)
                    {
                        SelectedSourceIndex = PlcSourceList.IndexOf(plcItem);
                        SelectedSource = plcItem;
                    }
                    else
                    {
                        SelectedSourceIndex = -1;
                        SelectedSource = null; 
                    }
                    break;
                case DCS_DataObjectType.CfgItem:
                    IsCfgItem = true;
                    var cfgItem = CfgSourceList.FirstOrDefault(item => item.Name == srcData.Name);
                    if (cfgItem != null)
                    {
                        SelectedSourceIndex = CfgSourceList.IndexOf(cfgItem);
                        SelectedSource = cfgItem;
                    }
                    else
                    {
                        SelectedSourceIndex = -1;
                        SelectedSource = null;
                    }
                    break;
                case DCS_DataObjectType.EventData:
                    IsEventData = true;
                    var evData = srcData as AS_Event;
                    if (evData != null)
                    {
                          RemoveFromQueueSrc = evData.RemoveFromQueue;
                          var lstData = evData.EventDataList;
                          // The event is found by name in the newly built tree and expanded, so
                          // its field can be shown as selected.
                          var parentFound = EventSourceList.FirstOrDefault(item => item.Name == evData.Name); 
                          if (parentFound != null && lstData != null)
                          {
                              parentFound.IsExpanded = true;
                              SelectedSource = null;
                              foreach (var item in parentFound.Children)
                              {
                                  var child = item as SmEventFieldViewModel;
                                  // Only the first entry of EventDataList names the field to
                                  // select. If no child matches, SelectedSource stays null.
                                  if (child != null && child.FieldName == lstData[0].Name)
                                  {
                                      SelectedSource = child;
                                      break;
                                  }
                              }
                          }
                          else
                          {
                              SelectedSource = null;
                          }
                    }
                    else
                    {
                        SelectedSource = null;
                    }
                    break;
                case DCS_DataObjectType.System:
                    IsSystemData = true;
                    var sysData = srcData as AS_SystemData;
                    if (sysData != null)
                    {
                        // Only DateTime and Guid set a flag. Other types leave the flags and
                        // SystemDataType as they were.
                        switch (sysData.SystemType)
                        {
                            case AS_SystemDataType.DateTime:
                                IsDateTime = true;
                                break;
                            case AS_SystemDataType.Guid:
                                IsGuid = true;
                                break;
                        }
                        // Format is restored after the flag, because setting IsDateTime or IsGuid
                        // clears it.
                        Format = sysData.Format;
                    }
                    break;
                default:
                    // Static text and any other object type land here. Reading BoolData is
                    // guarded, and if it throws, the False button is chosen.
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
                    // The text value is restored even for boolean fields, where the radio buttons
                    // are shown instead of the textbox.
                    SourceValue = srcData.StrData;
                    IsStaticText = true;
                    IsCfgItem = false;
                    IsPlcItem = false;
                    IsEventData = false;
                    IsSystemData = false;
                    CurrentSourceType = DCS_DataObjectType.StaticText;
                    // The textbox or radio buttons are picked for the current field's data type.
                    SetShowTextbox();
                    break;
            }
        }

        #endregion
    }
}
