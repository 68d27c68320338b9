/*
 * Backs a Yes, No or Cancel question with localized captions. Yes and No both end in Accept and
 * differ only in IsResultYes. Cancel goes to the base class's Cancel and does not touch
 * IsResultYes.
 */
namespace WelvaTo.Dialogs
{
    using ASWpfAppNavigator;

    using WAIASDCSStringsLibrary;

    using WelvaTo.ViewModels;
    using WelvaTo.Utilities;

    public class DCSYesNoCancelViewModel : AsDialogViewModelBase
    {
        #region Properties

        private string _text = "";
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification. It defaults to false and keeps its
        /// last value after a Cancel. Callers read it once the dialog was accepted.
        /// </summary>
        public bool IsResultYes
        {
            get; set;
        }

        /// <summary>
        /// Filled by LoadStrings and left null when there is no culture.
        /// </summary>
        public string DialogYes { get; set; }
        public string DialogNo { get; set; }
        public string DialogCancel { get; set; }

        #endregion

        #region C'tor

        public DCSYesNoCancelViewModel() : base("", Utility.GetLanguageCode(), true)
        {
            LoadStrings();

            YesCommand = new RelayCommand(p =>
            {
                OnYes();
            });

            NoCommand = new RelayCommand(p =>
            {
                OnNo();
            });

            CancelCommand = new RelayCommand(p =>
            {
                OnCancel();
            });
        }

        #endregion

        #region Commands

        public RelayCommand YesCommand { get; set; }
        public RelayCommand NoCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }

        #endregion

        #region Helper Functions

        private void LoadStrings()
        {
            if (CurrentCulture == null)
            {
                return;
            }

            DialogYes = StringsHelper.LoadLocalizedString("DCS_Yes", CurrentCulture);
            DialogNo = StringsHelper.LoadLocalizedString("DCS_No", CurrentCulture);
            DialogCancel = StringsHelper.LoadLocalizedString("DCS_Cancel", CurrentCulture);

            OnPropertyChanged("DialogYes");
            OnPropertyChanged("DialogNo");
            OnPropertyChanged("DialogCancel");
        }
        #endregion

        #region Command Delegates

        private void OnYes()
        {
            // Set before Accept so that anything Accept triggers already sees the answer.
            IsResultYes = true;
            Accept();
        }

        private void OnNo()
        {
            IsResultYes = false;
            Accept();
        }
        private void OnCancel()
        {
            Cancel();
        }

        #endregion
    }
}
