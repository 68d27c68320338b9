/*
 * Holds the editable state of the settings dialog: the text box alignment as three mutually
 * exclusive flags, the files path and the selected interface language. The constructor reads the
 * stored settings, builds the language list and loads every label in the chosen culture. Changing
 * CurrentLanguage reloads the labels, so the dialog retranslates in place. Accept and Cancel only
 * report true or false through the callback registered with SetUpResultAction, and nothing here
 * writes back to the settings.
 */
using ASWpfAppNavigator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using WelvaTo.ViewModels;
using WAIASDCSStringsLibrary;
using DCSUIComponent;

namespace WelvaTo.ApplicationSettings
{
    public class ApplicationSettingsViewModel : ViewModelBase
    {
        #region Members
        private DCSUIComponent.Orientation _textboxAlignType;

        private bool _isVertical;
        private bool _isHorizontal;
        private bool _isNoTag;
        private string _caption = "";
        private string _filesPath = string.Empty;

        private ObservableCollection<LanguageViewModel> _languagelist = new ObservableCollection<ViewModels.LanguageViewModel>();
        private LanguageViewModel _currentLanguage;
        #endregion //Members

        #region Properties
        public string Caption
        {
            get
            {
                return this._caption;
            }

            set
            {
                this._caption = value;
                this.OnPropertyChanged("Caption");
            }
        }

        /// <summary>
        /// The setter raises no change notification, so the view sees the alignment only through
        /// the three flag properties.
        /// </summary>
        public DCSUIComponent.Orientation TextboxAlignType
        {
            get { return _textboxAlignType; }
            set { _textboxAlignType = value; }
        }

        /// <summary>
        /// IsVertical, IsHorizontal and IsNoTag act as a radio group: setting one to true stores
        /// its orientation and clears the other two, while setting one to false changes only
        /// itself, so all three can end up false.
        /// </summary>
        public bool IsVertical
        {
            get { return _isVertical; }
            set
            {
                _isVertical = value;
                if (_isVertical)
                {
                    this.TextboxAlignType = DCSUIComponent.Orientation.Vertical;
                    IsHorizontal = false;
                    IsNoTag = false;
                }
                OnPropertyChanged("IsVertical");
            }
        }

        public bool IsHorizontal
        {
            get { return _isHorizontal; }
            set
            {
                _isHorizontal = value;
                if (_isHorizontal)
                {
                    this.TextboxAlignType = DCSUIComponent.Orientation.Horizontal;
                    IsVertical = false;
                    IsNoTag = false;
                }
                OnPropertyChanged("IsHorizontal");
            }
        }

        public bool IsNoTag
        {
            get { return _isNoTag; }
            set
            {
                _isNoTag = value;
                if (_isNoTag)
                {
                    this.TextboxAlignType = DCSUIComponent.Orientation.None;
                    IsHorizontal = false;
                    IsVertical = false;
                }
                OnPropertyChanged("IsNoTag");
            }
        }

        public string FilesPath
        {
            get
            {
                return _filesPath;
            }

            set
            {
                _filesPath = value;
                OnPropertyChanged("FilesPath");
            }
        }

        public ObservableCollection<LanguageViewModel> LanguageList
        {
            get
            {
                return _languagelist;
            }

            set
            {
                _languagelist = value;
                OnPropertyChanged("LanguageList");
            }
        }

        /// <summary>
        /// Every assignment, including the one from InitializeLanguageList, calls LanguageChanged
        /// and so reloads the labels whenever the new language has a culture.
        /// </summary>
        public LanguageViewModel CurrentLanguage
        {
            get { return _currentLanguage; }
            set
            {
                _currentLanguage = value;
                OnPropertyChanged("CurrentLanguage");
                this.LanguageChanged(_currentLanguage);
            }
        }

        /// <summary>
        /// Falls back to English while no language is selected, for example when the stored code is
        /// not in the language list.
        /// </summary>
        public CultureInfo CurrentCulture
        {
            get
            {
                if (_currentLanguage != null)
                {
                    return this.CurrentLanguage.Culture;
                }
                else
                {
                    return new CultureInfo("en");
                }
            }
        }

        /// <summary>
        /// These label properties raise no notification themselves; LoadStrings raises it for each
        /// one after filling them.
        /// </summary>
        public string LanguageTitle { get; set; }

        public string TextboxAlignmentOption { get; set; }

        public string Vertical { get; set; }

        public string Horizontal { get; set; }

        public string NoTag { get; set; }

        public string FilePathTitle { get; set; }

        public string DialogOk { get; set; }

        public string DialogCancel { get; set; }
        #endregion //Properties

        #region Constructors
        public ApplicationSettingsViewModel(string caption = "")
        {
            this.Caption = caption;

            // The stored integer is cast straight to the enum, so a value matching none of the
            // three orientations leaves all three flags false.
            this.TextboxAlignType = (DCSUIComponent.Orientation)ApplicationSettings.TextboxAlignType;
            // Only the flag that is true has an effect: e.g. a stored Horizontal sets IsVertical
            // false, then IsHorizontal true, which sets the type to Horizontal and clears the
            // other flags, and then IsNoTag false.
            this.IsVertical = (this._textboxAlignType == DCSUIComponent.Orientation.Vertical);
            this.IsHorizontal = (this._textboxAlignType == DCSUIComponent.Orientation.Horizontal);
            this.IsNoTag = (this._textboxAlignType == DCSUIComponent.Orientation.None);

            this.FilesPath = ApplicationSettings.FilesPath;

            string langCode = ApplicationSettings.LanguageCode;

            // A missing or empty stored code defaults to English.
            if (string.IsNullOrEmpty(langCode))
            {
                langCode = "en";
            }

            InitializeLanguageList(langCode);

            // Runs again after InitializeLanguageList so the labels are filled even when no
            // language matched and CurrentLanguage stayed null; it also replaces the caption
            // argument.
            LoadStrings();

            // The command parameter is ignored, and each command only reports its result through
            // SetResult.
            this.AcceptCommand = new RelayCommand(p => { this.OnAccept(); });
            this.CancelCommand = new RelayCommand(p => { this.OnCancel(); });
        }
        #endregion //Constructors

        #region Methods
        /// <summary>
        /// Null until SetUpResultAction is called; OnAccept and OnCancel invoke it without a check,
        /// so registration must come before either command runs or a NullReferenceException
        /// follows.
        /// </summary>
        Action<bool> SetResult;

        public void SetUpResultAction(Action<bool> resultAction)
        {
            this.SetResult = resultAction;
        }


        /// <summary>
        /// Rebuilds the list from the codes StringsHelper reports and selects the entry whose code
        /// equals langCode, ignoring case; if several match the last one wins, and if none does
        /// CurrentLanguage becomes null.
        /// </summary>
        private void InitializeLanguageList(string langCode)
        {
            LanguageViewModel vmCurrent = null;
            this.LanguageList.Clear();

            List<string> codelist = StringsHelper.GetLanguageCodes();

            foreach (string item in codelist)
            {
                // CultureInfo throws CultureNotFoundException for a code it does not recognise,
                // which would abort construction.
                CultureInfo culture = new CultureInfo(item);
                LanguageViewModel vmLang = new LanguageViewModel(culture);
                this.LanguageList.Add(vmLang);

                if (item.ToUpper() == langCode.ToUpper())
                {
                    vmCurrent = vmLang;
                }
            }

            this.CurrentLanguage = vmCurrent;
        }

        /// <summary>
        /// Ignores a cleared selection, or one without a culture, and keeps the current labels.
        /// </summary>
        private void LanguageChanged(ViewModels.LanguageViewModel vmSelected)
        {
            if (vmSelected == null || vmSelected.Culture == null)
            {
                return;
            }

            this.LoadStrings();
        }

        private void LoadStrings()
        {
            if (this.CurrentCulture == null)
            {
                return;
            }

            // Caption notifies through its own setter as well as below; the other eight labels are
            // auto-properties and reach the view only through the notifications that follow.
            this.Caption = StringsHelper.LoadLocalizedString("DCS_ApplicationSettings", this.CurrentCulture);
            this.LanguageTitle = StringsHelper.LoadLocalizedString("DCS_LanguageName", this.CurrentCulture);
            this.TextboxAlignmentOption = StringsHelper.LoadLocalizedString("DCS_TextboxAlignmentOption", this.CurrentCulture);
            this.Vertical = StringsHelper.LoadLocalizedString("DCS_Vertical", this.CurrentCulture);
            this.Horizontal = StringsHelper.LoadLocalizedString("DCS_Horizontal", this.CurrentCulture);
            this.NoTag = StringsHelper.LoadLocalizedString("DCS_NoTag", this.CurrentCulture);
            this.FilePathTitle = StringsHelper.LoadLocalizedString("DCS_FilePath", this.CurrentCulture);
            this.DialogOk = StringsHelper.LoadLocalizedString("DCS_Ok", this.CurrentCulture);
            this.DialogCancel = StringsHelper.LoadLocalizedString("DCS_Cancel", this.CurrentCulture);

            this.OnPropertyChanged("Caption");
            this.OnPropertyChanged("LanguageTitle");
            this.OnPropertyChanged("TextboxAlignmentOption");
            this.OnPropertyChanged("Vertical");
            this.OnPropertyChanged("Horizontal");
            this.OnPropertyChanged("NoTag");
            this.OnPropertyChanged("FilePathTitle");
            this.OnPropertyChanged("DialogOk");
            this.OnPropertyChanged("DialogCancel");
        }
        #endregion //Methods

        #region Commands
        public RelayCommand AcceptCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }

        private void OnAccept()
        {
            this.SetResult(true);
        }

        private void OnCancel()
        {
            this.SetResult(false);
        }
        #endregion //Commands
    }
}
