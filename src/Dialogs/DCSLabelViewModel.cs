/*
 * Collects a label's text, font size, bold, italic and underline flags, and colour for a label
 * dialog. The constructor sets the defaults, loads the localized captions and then the localized
 * colour names. The user picks a colour by its display name, and TextColor maps that name back to
 * a fixed English name through its position. Accept is enabled only while Text is non-empty, and
 * both commands end in the base class's Accept or Cancel.
 */
namespace WelvaTo.Dialogs
{
	using System.Collections.Generic;

	using ASWpfAppNavigator;

	using WAIASDCSStringsLibrary;

	using WelvaTo.ViewModels;
	using WelvaTo.Utilities;

    public class DCSLabelViewModel : AsDialogViewModelBase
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

        private int _fontSize = 20;
        public int FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                OnPropertyChanged("FontSize");
            }
        }

        private bool _bold;
        public bool Bold
        {
            get { return _bold; }
            set
            {
                _bold = value;
                OnPropertyChanged("Bold");
            }
        }

        private bool _italic;
        public bool Italic
        {
            get { return _italic; }
            set
            {
                _italic = value;
                OnPropertyChanged("Italic");
            }
        }

        private bool _underline;
        public bool Underline
        {
            get { return _underline; }
            set
            {
                _underline = value;
                OnPropertyChanged("Underline");
            }
        }

        /// <summary>
        /// Derived on every read from SelectedColor, so it raises no change notification of its
        /// own. The localized name is turned into the English one at its place in ColorList.
        /// </summary>
        public string TextColor
        {
            get
            {
                // IndexOf returns the first match, so if two localized names were equal, the first
                // one's English name would win. A name not in the list gives -1, which sends null
                // to StringToColorCode. For example, the entry at index 3 maps to "Blue".
                int index = ColorList.IndexOf(SelectedColor);
                return Utility.StringToColorCode(index < 0 ? null : ColorNames[index]);
            }
        }

        /// <summary>
        /// This order must match the order of the Add calls in InitializeColorList. Adding a colour
        /// means changing both places.
        /// </summary>
        private static readonly string[] ColorNames = { "Black", "Red", "Green", "Blue", "Yellow", "Orange" };

        /// <summary>
        /// A plain List raises no collection events, so bindings only learn of new contents through
        /// the explicit ColorList notification.
        /// </summary>
        public List<string> ColorList { get; set; }

        /// <summary>
        /// "Black" holds only until the constructor replaces it with the first localized name.
        /// </summary>
        private string _selectedColor = "Black";
        public string SelectedColor
        {
            get { return _selectedColor; }
            set
            {
                _selectedColor = value;
                OnPropertyChanged("SelectedColor");
            }
        }

        /// <summary>
        /// Caption properties filled by LoadStrings. They stay null when there is no culture.
        /// </summary>
        public string DialogOk { get; set; }

        public string DialogCancel { get; set; }

        public string LabelTitle { get; set; }

        public string ColorTitle { get; set; }

        public string FontSizeTitle { get; set; }

        public string BoldTitle { get; set; }

        public string ItalicTitle { get; set; }

        public string UnderlineTitle { get; set; }

        #endregion

        #region C'tor

        public DCSLabelViewModel()
            : base("", Utility.GetLanguageCode(), true)
        {
            // Going through the setters raises each property's notification, although the field
            // initializers already hold the same values for FontSize and Text's type.
            Text = "Group";
            FontSize = 20;
            Bold = false;
            Italic = false;
            Underline = false;

            // Must come before InitializeColorList, which calls Clear on this list and would throw
            // on null.
            ColorList = new List<string>();

            LoadStrings();
            InitializeColorList();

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

        #region Helper Functions

        /// <summary>
        /// Colour names are localized, so SelectedColor holds a display string, not a fixed colour
        /// key; TextColor converts it. The order is that of ColorNames. The list always has six
        /// entries, so index 0 is safe and resets the choice to the first colour.
        /// </summary>
        private void InitializeColorList()
        {
            ColorList.Clear();
            ColorList.Add(StringsHelper.LoadLocalizedString("DCS_ColorBlack", CurrentCulture));
            ColorList.Add(StringsHelper.LoadLocalizedString("DCS_ColorRed", CurrentCulture));
            ColorList.Add(StringsHelper.LoadLocalizedString("DCS_ColorGreen", CurrentCulture));
            ColorList.Add(StringsHelper.LoadLocalizedString("DCS_ColorBlue", CurrentCulture));
            ColorList.Add(StringsHelper.LoadLocalizedString("DCS_ColorYellow", CurrentCulture));
            ColorList.Add(StringsHelper.LoadLocalizedString("DCS_ColorOrange", CurrentCulture));

            // One notification after all six adds, because the List itself does not announce
            // changes.
            OnPropertyChanged("ColorList");

            SelectedColor = ColorList[0];
        }

        private void LoadStrings()
        {
            if (CurrentCulture == null)
            {
                return;
            }

            DialogOk = StringsHelper.LoadLocalizedString("DCS_Ok", CurrentCulture);
            DialogCancel = StringsHelper.LoadLocalizedString("DCS_Cancel", CurrentCulture);
            LabelTitle = StringsHelper.LoadLocalizedString("DCS_LabelText", CurrentCulture);
            ColorTitle = StringsHelper.LoadLocalizedString("DCS_SelectColor", CurrentCulture);
            BoldTitle = StringsHelper.LoadLocalizedString("DCS_Bold", CurrentCulture);
            ItalicTitle = StringsHelper.LoadLocalizedString("DCS_Italic", CurrentCulture);
            UnderlineTitle = StringsHelper.LoadLocalizedString("DCS_Underline", CurrentCulture);
            FontSizeTitle = StringsHelper.LoadLocalizedString("DCS_FontSize", CurrentCulture);

            OnPropertyChanged("DialogOk");
            OnPropertyChanged("DialogCancel");
            OnPropertyChanged("LabelTitle");
            OnPropertyChanged("ColorTitle");
            OnPropertyChanged("BoldTitle");
            OnPropertyChanged("ItalicTitle");
            OnPropertyChanged("UnderlineTitle");
            OnPropertyChanged("FontSizeTitle");
        }
        #endregion

        #region Command Delegates

        /// <summary>
        /// The constructor sets Text to "Group", so Accept starts enabled.
        /// </summary>
        private bool CanAccept()
        {
            return !string.IsNullOrEmpty(Text);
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
    }
}
