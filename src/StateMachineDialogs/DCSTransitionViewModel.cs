/*
 * Backs the transition editor. It holds one key/value text pair, comments, a HasDestination flag
 * and a list of state names, plus localized OK, Cancel and comments captions. StatesList is
 * created empty, and nothing in this class fills it or copies values from CurrentTransition, so
 * callers set those directly. Accept and cancel just forward to the base dialog's Accept and
 * Cancel.
 */
using ASWpfAppNavigator;
using System.Collections.ObjectModel;
using System.Windows;
using WelvaTo.Utilities;
using WelvaTo.ViewModels;
using WAIASDCSStringsLibrary;

namespace WelvaTo.StateMachineDialogs
{
    public class DCSTransitionViewModel : AsDialogViewModelBase
    {
        /// <summary>
        /// Auto-property without change notification, so replacing the collection after binding is
        /// not announced; fill the existing instance instead.
        /// </summary>
        public ObservableCollection<string> StatesList { get; set; }
        public AS_DynamicCellSUpervisorData.AS_Transition CurrentTransition { get; set; }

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
        private bool _hasDestination;
        public bool HasDestination
        {
            get
            {
                return _hasDestination;
            }
            set
            {
                _hasDestination = value;
                OnPropertyChanged("HasDestination");
            }
        }

        public string DialogOk { get; set; }
        public string DialogCancel { get; set; }
        public string CommentsTitle { get; set; }

        public DCSTransitionViewModel()
            : base("", Utility.GetLanguageCode(), true)
        {
            StatesList = new ObservableCollection<string>();
            LoadStrings();
            // No can-execute delegate is given here, unlike the state and project dialogs, so an
            // empty FieldValue1 does not block Accept.
            AcceptCommand = new RelayCommand(p => OnAccept());
            CancelCommand = new RelayCommand(p => OnCancel());
        }

        private void LoadStrings()
        {
            // With no culture, the captions stay null.
            if (null == CurrentCulture)
            {
                return;
            }
            DialogOk = StringsHelper.LoadLocalizedString("DCS_Ok", CurrentCulture);
            DialogCancel = StringsHelper.LoadLocalizedString("DCS_Cancel", CurrentCulture);
            CommentsTitle = StringsHelper.LoadLocalizedString("DCS_Comments", CurrentCulture);
            OnPropertyChanged("CommentsTitle");
            OnPropertyChanged("DialogOk");
            OnPropertyChanged("DialogCancel");
        }

        public RelayCommand AcceptCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }

        private void OnAccept()
        {
            Accept();
        }

        private void OnCancel()
        {
            Cancel();
        }
    }
}
