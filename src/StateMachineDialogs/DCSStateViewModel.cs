/*
 * Backs the state editor. It edits a state's name (FieldValue1), type (FieldValue2), remove-events
 * flag and comments, with TypesList holding the four type names on offer. A new state starts as
 * NORMAL with RemoveEvents set. LoadState overwrites these from an existing AS_State and keeps
 * that object in CurrentState. Accept stays disabled until a name is entered, and the captions
 * come from the localized DCS strings.
 */
using ASWpfAppNavigator;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using WelvaTo.Utilities;
using WelvaTo.ViewModels;
using WAIASDCSStringsLibrary;

namespace WelvaTo.StateMachineDialogs
{
    public class DCSStateViewModel : AsDialogViewModelBase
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

        private bool _removeEvents;
        public bool RemoveEvents
        {
            get
            {
                return _removeEvents;
            }
            set
            {
                _removeEvents = value;
                OnPropertyChanged("RemoveEvents");
            }
        }

        private string _comments = "";
        public string Comments
        {
            get
            {
                return _comments;
            }
            set
            {
                _comments = value;
                OnPropertyChanged("Comments");
            }
        }

        public ObservableCollection<string> TypesList { get; set; }
        /// <summary>
        /// Set here only by LoadState, so it stays null for a state being created unless a caller
        /// assigns it.
        /// </summary>
        public AS_DynamicCellSUpervisorData.AS_State CurrentState { get; set; }

        public string DialogOk { get; set; }
        public string DialogCancel { get; set; }
        public string RemoveEventsTitle { get; set; }
        public string CommentsTitle { get; set; }

        public DCSStateViewModel()
            : base("", Utility.GetLanguageCode(), true)
        {
            // Defaults for a new state: RemoveEvents is on and the type matches the first
            // TypesList entry.
            RemoveEvents = true;
            TypesList = new ObservableCollection<string>();
            InitializeStateTypes();
            FieldValue2 = "NORMAL";
            LoadStrings();
            AcceptCommand = new RelayCommand(p => OnAccept(), p => CanAccept());
            CancelCommand = new RelayCommand(p => OnCancel());
        }

        private void LoadStrings()
        {
            // With no culture, the captions stay null.
            if (null == CurrentCulture)
            {
                return;
            }
            RemoveEventsTitle = StringsHelper.LoadLocalizedString("DCS_RemoveEvents", CurrentCulture);
            CommentsTitle = StringsHelper.LoadLocalizedString("DCS_Comments", CurrentCulture);
            DialogOk = StringsHelper.LoadLocalizedString("DCS_Ok", CurrentCulture);
            DialogCancel = StringsHelper.LoadLocalizedString("DCS_Cancel", CurrentCulture);
            OnPropertyChanged("RemoveEventsTitle");
            OnPropertyChanged("CommentsTitle");
            OnPropertyChanged("DialogOk");
            OnPropertyChanged("DialogCancel");
        }

        public RelayCommand AcceptCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }

        /// <summary>
        /// Only the name is checked. An empty or null FieldValue1 disables Accept whatever the type
        /// or comments hold.
        /// </summary>
        private bool CanAccept()
        {
            if (string.IsNullOrEmpty(FieldValue1))
            {
                return false;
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

        /// <summary>
        /// The list is cleared first, so a repeated call cannot add the four entries twice.
        /// </summary>
        private void InitializeStateTypes()
        {
            TypesList.Clear();
            TypesList.Add("NORMAL");
            TypesList.Add("STARTUP");
            TypesList.Add("EXIT");
            TypesList.Add("BACKGROUND");
        }

        /// <summary>
        /// A null state is ignored and the defaults stay. Otherwise the type is stored as its
        /// ToString text, which matches a TypesList entry only if that text is one of the four
        /// names.
        /// </summary>
        public void LoadState(AS_DynamicCellSUpervisorData.AS_State state)
        {
            if (null == state)
            {
                return;
            }
            CurrentState = state;
            FieldValue1 = state.Name;
            FieldValue2 = state.Type.ToString();
            RemoveEvents = state.RemoveEvents;
            Comments = state.Comments;
        }
    }
}
