/*
 * Backs an input dialog with up to three key and value rows. FieldKey n pairs with FieldValue n.
 * All six start as empty strings, and each set raises a change notification. Visible and Visible3
 * decide which extra rows the dialog has. The constructor hides both, loads the localized OK and
 * Cancel captions, and wires the commands. Accept is gated by CanAccept on the typed values.
 */
namespace WelvaTo.Dialogs
{
    using ASWpfAppNavigator;

    using WAIASDCSStringsLibrary;

    using WelvaTo.ViewModels;
    using WelvaTo.Utilities;

    public class UserInputViewModel : AsDialogViewModelBase
    {
        #region Public Members

        /// <summary>
        /// CanAccept reads only the values. No key is ever checked.
        /// </summary>
        public string FieldKey1
        {
            get { return _fieldKey1; }
            set
            {
                _fieldKey1 = value;
                OnPropertyChanged("FieldKey1");
            }
        }

        public string FieldValue1
        {
            get { return _fieldValue1; }
            set
            {
                _fieldValue1 = value;
                OnPropertyChanged("FieldValue1");
            }
        }

        public string FieldKey2
        {
            get { return _fieldKey2; }
            set
            {
                _fieldKey2 = value;
                OnPropertyChanged("FieldKey2");
            }
        }

        public string FieldValue2
        {
            get { return _fieldValue2; }
            set
            {
                _fieldValue2 = value;
                OnPropertyChanged("FieldValue2");
            }
        }

        public string FieldKey3
        {
            get { return _fieldKey3; }
            set
            {
                _fieldKey3 = value;
                OnPropertyChanged("FieldKey3");
            }
        }

        public string FieldValue3
        {
            get { return _fieldValue3; }
            set
            {
                _fieldValue3 = value;
                OnPropertyChanged("FieldValue3");
            }
        }

        /// <summary>
        /// Plain auto-properties with no notification, so a binding will not see a change made
        /// after it has read them. Visible also switches CanAccept to checking two values.
        /// </summary>
        public bool Visible { get; set; }
        public bool Visible3 { get; set; }

        public string DialogOk { get; set; }
        public string DialogCancel { get; set; }

        #endregion

        #region Private Members

        /// <summary>
        /// Empty rather than null, so a new dialog starts with Accept disabled.
        /// </summary>
        private string _fieldKey1 = "";
        private string _fieldValue1 = "";
        private string _fieldKey2 = "";
        private string _fieldValue2 = "";
        private string _fieldKey3 = "";
        private string _fieldValue3 = "";

        #endregion

        #region C'tor

        public UserInputViewModel() : base("", Utility.GetLanguageCode(), true)
        {
            Visible = false;
            Visible3 = false;

            LoadStrings();

            AcceptCommand = new RelayCommand(p =>
            {
                OnAccept();
            },
            p =>
            {
                return CanAccept();
            });

            CancelCommand = new RelayCommand(p =>
            {
                OnCancel();
            });
        }

        #endregion

        #region Commands

        public RelayCommand AcceptCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }

        #endregion

        #region Command Delegates

        /// <summary>
        /// The typed values are required. With the second row shown, values 1 and 2 must be
        /// non-empty; value 3 is never checked even when its row is visible.
        /// </summary>
        private bool CanAccept()
        {
            // For example, with Visible true, FieldValue1 "a" and FieldValue2 "" the result is
            // false, and it becomes true once FieldValue2 is non-empty.
            if (!Visible)
            {
                return !string.IsNullOrEmpty(FieldValue1);
            }

            return !string.IsNullOrEmpty(FieldValue1) && !string.IsNullOrEmpty(FieldValue2);
        }

        private void OnAccept()
        {
            Accept();
        }

        private void OnCancel()
        {
            Cancel();
        }

        #endregion

        #region Helper Functions

        private void LoadStrings()
        {
            // With no culture, both captions stay null.
            if (CurrentCulture == null)
            {
                return;
            }

            DialogOk = StringsHelper.LoadLocalizedString("DCS_Ok", CurrentCulture);
            DialogCancel = StringsHelper.LoadLocalizedString("DCS_Cancel", CurrentCulture);

            OnPropertyChanged("DialogOk");
            OnPropertyChanged("DialogCancel");
        }
        #endregion
    }
}
