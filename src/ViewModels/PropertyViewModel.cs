/*
 * Backs a properties panel for the element picked on a design surface. A mediator message hands
 * over the selection, and SetSelectedItem sorts it into one typed reference and one Is* flag for
 * the view. InitializeProperties then copies the element's colour, font style and textbox
 * alignment into the string properties bound to combo boxes. When the user changes one of those
 * strings, its setter calls an Update* method that writes the matching value into the element and
 * posts CHANGES_OCCURRED. The _showingSelection flag, raised only around InitializeProperties,
 * stops the colour setters from writing back while the panel is filled, and every lookup helper
 * assumes the option lists built in the constructor are non-empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using ASWpfAppNavigator;
using DCSUIComponent;
using WelvaTo.Utilities;
using WelvaTo.Mediator;
using WAIASDCSStringsLibrary;
using System;
using System.Globalization;

namespace WelvaTo.ViewModels
{
    public class PropertyViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Holds the display text currently chosen in the colour combo box. The initial "Black" is
        /// replaced in the constructor by the localized first entry of ColorNamesList, so every
        /// later comparison works on localized text rather than on this literal.
        /// </summary>
        private string _selectedColorName = "Black";
        /// <summary>
        /// The chosen LED on and off colour texts; the constructor replaces both with localized
        /// entries of LedColorNamesList (Green for on, Gray for off).
        /// </summary>
        private string _onColorName = "Green";
        private string _offColorName = "Gray";
        /// <summary>
        /// Bold, italic and underline are kept as the strings "True" or "False" to match BoolList.
        /// These literals are not localized, and the Update* methods test for exactly "True".
        /// </summary>
        private string _selectedBold = "False";
        private string _selectedItalic = "False";
        private string _selectedUnderline = "False";
        /// <summary>
        /// Replaced in the constructor by the localized first alignment name, because
        /// GetAlignmentByName matches on display text and would not find this literal unless it
        /// were also the translation.
        /// </summary>
        private string _selectedAlign = "Vertical";

        /// <summary>
        /// The element last received through the mediator, held as its base type; SetSelectedItem
        /// derives the typed references and flags from it.
        /// </summary>
        private CItemViewModel _selectedItem;
        /// <summary>
        /// True only while InitializeProperties copies the selection into the panel; UpdateColor,
        /// UpdateOnColor and UpdateOffColor do nothing while it is set.
        /// </summary>
        private bool _showingSelection;

        #endregion

        #region Properties

        /// <summary>
        /// Every assignment, even of the same object, raises the change and reruns SetSelectedItem,
        /// so reassigning an element refills the panel from its current values.
        /// </summary>
        public CItemViewModel SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // The field is stored and announced before SetSelectedItem runs, so the typed
                // references are rebuilt from the new value rather than the old one.
                _selectedItem = value; 
                OnPropertyChanged("SelectedItem");
                SetSelectedItem();
            }
        }
        /// <summary>
        /// Item for binding with the right View
        /// </summary>
        public bool IsFrame { get; set; }
        /// <summary>
        /// After SetSelectedItem runs, at most one of these flags is true, matching the one
        /// non-null Selected* reference. They have plain setters, so the view only learns of
        /// changes through the notifications SetSelectedItem raises.
        /// </summary>
        public bool IsLabel { get; set; }
        public bool IsLed { get; set; }
        public bool IsTextblock { get; set; }
        public bool IsTextAndBox { get; set; }
        public bool IsCheckbox { get; set; }
        public bool IsImage { get; set; }//Type of the selected object
        public bool IsConnection { get; set; }
        /// <summary>
        /// Item for binding with the right View
        /// </summary>
        public CFrameViewModel SelectedFrame { get; set; }
        /// <summary>
        /// Typed views of SelectedItem. InitializeProperties and the Update* methods test them in a
        /// fixed order, so the first non-null one decides which element is shown and edited.
        /// </summary>
        public CLabelViewModel SelectedLabel { get; set; }
        public CLedViewModel SelectedLed { get; set; }
        public CTextAndBoxViewModel SelectedTextAndBox { get; set; }
        public CTextblockViewModel SelectedTextblock { get; set; }
        public CCheckboxViewModel SelectedCheckbox { get; set; }
        public CImageViewModel SelectedImage { get; set; }
        public CConnectionViewModel SelectedConnection { get; set; }

        /// <summary>
        /// Color options
        /// </summary>
        public List<string> ColorNamesList { get; set; }
        /// <summary>
        /// Parallel to ColorNamesList: entry i of each describes the same colour, and
        /// InitializeColorList adds to both together. Lookups go through this list, by colour code
        /// or by localized display text.
        /// </summary>
        public List<DcsColor> ColorsList { get; set; }
        /// <summary>
        /// Color picker for Frame, Label, Textbox, Textblock, Connection
        /// </summary>
        public string SelectedColorName
        {
            get
            {
                return _selectedColorName;
            }
            set
            {
                _selectedColorName = value;
                OnPropertyChanged("SelectedColorName");
                // Setting this property writes through to the selected element, except while
                // InitializeProperties shows the element's own colour, which the list may lack.
                UpdateColor();
            }
        }

        /// <summary>
        /// Led color options
        /// </summary>
        public List<string> LedColorNamesList { get; set; }//For led active; offcolor is gray
        /// <summary>
        /// A narrower set for the LED on and off colours, without Black and Blue. Its first entry,
        /// Gray, is the fallback for any unknown code or text.
        /// </summary>
        public List<DcsColor> LedColorsList { get; set; }

        /// <summary>
        /// Writes through to the LED via UpdateOnColor, but only when an LED is selected and the
        /// panel is not being filled.
        /// </summary>
        public string OnColorName
        {
            get
            {
                return _onColorName;
            }
            set
            {
                _onColorName = value;
                OnPropertyChanged("OnColorName");
                UpdateOnColor();
            }
        }

        public string OffColorName
        {
            get
            {
                return _offColorName;
            }
            set
            {
                _offColorName = value;
                OnPropertyChanged("OffColorName");
                UpdateOffColor();
            }
        }

        /// <summary>
        /// Holds only "True" and "False", in that order, so index 1 is the false default.
        /// </summary>
        public List<string> BoolList { get; set; }
        /// <summary>
        /// Bold, Italic, Underline options for Label, Led, Textbox, Checkbox, Connection
        /// </summary>
        public string SelectedBold
        {
            get
            {
                return _selectedBold;
            }
            set
            {
                _selectedBold = value;
                OnPropertyChanged("SelectedBold");
                UpdateBold();
            }
        }

        /// <summary>
        /// Unlike SelectedBold, this is never assigned in the constructor and starts from its field
        /// default, so UpdateItalic does not run during construction.
        /// </summary>
        public string SelectedItalic
        {
            get
            {
                return _selectedItalic;
            }
            set
            {
                _selectedItalic = value;
                OnPropertyChanged("SelectedItalic");
                UpdateItalic();
            }
        }

        public string SelectedUnderline
        {
            get
            {
                return _selectedUnderline;
            }
            set
            {
                _selectedUnderline = value;
                OnPropertyChanged("SelectedUnderline");
                UpdateUnderline();
            }
        }

        /// <summary>
        /// Alignment options for Textbox
        /// </summary>
        public List<string> AlignNamesList { get; set; }
        /// <summary>
        /// Parallel to AlignNamesList by position. Each entry pairs an internal name, the localized
        /// text and an Orientation value, and lookups go by the text or by the Orientation.
        /// </summary>
        public List<DcsTextboxAlignment> AlignOptionList { get; set; }
         
        /// <summary>
        /// Holds localized text; UpdateAlignmentOption maps it back to an Orientation through
        /// GetAlignmentByName, which gives the first option, Vertical, for unknown text.
        /// </summary>
        public string SelectedAlign
        {
            get
            {
                return _selectedAlign;
            }
            set
            {
                _selectedAlign = value;
                OnPropertyChanged("SelectedAlign");
                UpdateAlignmentOption();
            }
        }

        public string LanguageCode { get; set; }
        /// <summary>
        /// The culture used for every localized lookup. It must be set before LoadStrings and the
        /// Initialize* methods run, as the constructor does.
        /// </summary>
        public CultureInfo CurrentCulture { get; set; }

        /// <summary>
        /// Captions for the panel's labels, filled by LoadStrings. Their plain setters raise
        /// nothing, so LoadStrings raises the notifications itself.
        /// </summary>
        public string PropertiesTitle { get; set; }
        public string Location { get; set; }
        public string TextboxLocation { get; set; }
        public string WidthTitle { get; set; }
        public string HeightTitle { get; set; }
        public string TextboxAlignment { get; set; }
        public string FontSizeTitle { get; set; }
        public string BoldTitle { get; set; }
        public string ItalicTitle { get; set; }
        public string UnderlineTitle { get; set; }
        public string ColorTitle { get; set; }
        public string LabelTextTitle { get; set; }
        public string OnColorTitle { get; set; }
        public string OffColorTitle { get; set; }


        #endregion

        #region Constructor

        /// <summary>
        /// Order matters here: the culture must exist before any string is loaded, and each pair of
        /// lists must be created before its Initialize* method fills it. The mediator registration
        /// covers only UPDATE_SELECTED_ITEM, the one message OnMediatorMessageReceived handles.
        /// </summary>
        public PropertyViewModel()
            : base(DCSMediator.Instance)
        {
            // The language code goes straight to the CultureInfo constructor, which throws
            // CultureNotFoundException for a name it cannot resolve.
            string lang = Utility.GetLanguageCode();
            CurrentCulture = new CultureInfo(lang);
            LoadStrings();

            MediatorRegister((int)MediatorMessageEnum.UPDATE_SELECTED_ITEM);

            //Initialize the color list for using in the ComboBoxes
            ColorNamesList = new List<string>();
            ColorsList = new List<DcsColor>();
            // Setting SelectedColorName inside this call runs UpdateColor, which writes nothing
            // because SelectedItem is still null.
            InitializeColorList();

            LedColorNamesList = new List<string>();
            LedColorsList = new List<DcsColor>();
            // OnColorName and OffColorName are likewise set here while no LED is selected, so
            // UpdateOnColor and UpdateOffColor return at once.
            InitializeLedColorList();

            BoolList = new List<string>();
            InitializeBoolList();

            AlignNamesList = new List<string>();
            AlignOptionList = new List<DcsTextboxAlignment>();
            // SelectedAlign is set inside this call, but UpdateAlignmentOption changes nothing
            // because SelectedTextAndBox is null.
            InitializeAlignmentOption();
        }

        #endregion

        /// <summary>
        /// Read the localized strings
        /// </summary>
        private void LoadStrings()
        {
            // With no culture, every caption stays null and no notification is raised.
            if (CurrentCulture == null)
            {
                return;
            }
            PropertiesTitle = StringsHelper.LoadLocalizedString("DCS_Properties", CurrentCulture);
            Location = StringsHelper.LoadLocalizedString("DCS_Location", CurrentCulture);
            TextboxLocation = StringsHelper.LoadLocalizedString("DCS_TextboxLocation", CurrentCulture);
            WidthTitle = StringsHelper.LoadLocalizedString("DCS_Width", CurrentCulture);
            HeightTitle = StringsHelper.LoadLocalizedString("DCS_Height", CurrentCulture);
            TextboxAlignment = StringsHelper.LoadLocalizedString("DCS_TextboxAlignment", CurrentCulture);
            FontSizeTitle = StringsHelper.LoadLocalizedString("DCS_FontSize", CurrentCulture);
            BoldTitle = StringsHelper.LoadLocalizedString("DCS_Bold", CurrentCulture);
            ItalicTitle = StringsHelper.LoadLocalizedString("DCS_Italic", CurrentCulture);
            UnderlineTitle = StringsHelper.LoadLocalizedString("DCS_Underline", CurrentCulture);
            ColorTitle = StringsHelper.LoadLocalizedString("DCS_Color", CurrentCulture);
            LabelTextTitle = StringsHelper.LoadLocalizedString("DCS_LabelText", CurrentCulture);
            OnColorTitle = StringsHelper.LoadLocalizedString("DCS_ColorOn", CurrentCulture);
            OffColorTitle = StringsHelper.LoadLocalizedString("DCS_ColorOff", CurrentCulture);

            // The caption properties are auto-properties, so the view picks up the new text only
            // through these explicit notifications.
            OnPropertyChanged("PropertiesTitle");
            OnPropertyChanged("Location");
            OnPropertyChanged("TextboxLocation");
            OnPropertyChanged("WidthTitle");
            OnPropertyChanged("HeightTitle");
            OnPropertyChanged("TextboxAlignment");
            OnPropertyChanged("FontSizeTitle");
            OnPropertyChanged("BoldTitle");
            OnPropertyChanged("ItalicTitle");
            OnPropertyChanged("UnderlineTitle");
            OnPropertyChanged("ColorTitle");
            OnPropertyChanged("LabelTextTitle");
            OnPropertyChanged("OnColorTitle");
            OnPropertyChanged("OffColorTitle");
        }

        /// <summary>
        /// Setup all color options in ComboBoxes
        /// </summary>
        private void InitializeColorList()
        {
            // Both lists are cleared before filling so a repeated call cannot leave duplicates.
            // Each colour is then added to both lists together, which keeps their positions
            // aligned.
            ColorsList.Clear();
            ColorNamesList.Clear();
            // Only the display text is localized; ColorName and ColorCode stay fixed. Index is
            // stored as given and does not equal the list position: Blue, for example, is second
            // in the list but carries 3.
            string black = StringsHelper.LoadLocalizedString("DCS_ColorBlack", CurrentCulture);
            ColorNamesList.Add(black);
            ColorsList.Add(new DcsColor
            {
                ColorName = "Black", 
                ColorDisplayName = black, 
                ColorCode = "#FF000000", 
                Index = 0
            });

            string blue = StringsHelper.LoadLocalizedString("DCS_ColorBlue", CurrentCulture);
            ColorNamesList.Add(blue);
            ColorsList.Add(new DcsColor
            {
                ColorName = "Blue", 
                ColorDisplayName = blue, 
                ColorCode = "#FF0000FF", 
                Index = 3
            });

            string gray = StringsHelper.LoadLocalizedString("DCS_ColorGray", CurrentCulture);
            ColorNamesList.Add(gray);
            ColorsList.Add(new DcsColor
            {
                ColorName = "Gray", 
                ColorDisplayName = gray, 
                ColorCode = "#FF808080", 
                Index = 6
            });

            string green = StringsHelper.LoadLocalizedString("DCS_ColorGreen", CurrentCulture);
            ColorNamesList.Add(green);
            ColorsList.Add(new DcsColor
            {
                ColorName = "Green", 
                ColorDisplayName = green, 
                ColorCode = "#FF008000", 
                Index = 2
            });

            string orange = StringsHelper.LoadLocalizedString("DCS_ColorOrange", CurrentCulture);
            ColorNamesList.Add(orange);
            ColorsList.Add(new DcsColor
            {
                ColorName = "Orange", 
                ColorDisplayName = orange, 
                ColorCode = "#FFFFA500", 
                Index = 5
            });

            string red = StringsHelper.LoadLocalizedString("DCS_ColorRed", CurrentCulture);
            ColorNamesList.Add(red);
            ColorsList.Add(new DcsColor
            {
                ColorName = "Red", 
                ColorDisplayName = red, 
                ColorCode = "#FFFF0000", 
                Index = 1
            });

            string yellow = StringsHelper.LoadLocalizedString("DCS_ColorYellow", CurrentCulture);
            ColorNamesList.Add(yellow);
            ColorsList.Add(new DcsColor
            {
                ColorName = "Yellow", 
                ColorDisplayName = yellow, 
                ColorCode = "#FFFFFF00", 
                Index = 4
            });

            // The notifications follow once both lists are complete, so a bound view reads them
            // whole.
            OnPropertyChanged("ColorsList");
            OnPropertyChanged("ColorNamesList");

            // Defaults the choice to the first entry, the localized black, replacing the
            // unlocalized "Black" the field started with.
            SelectedColorName = ColorNamesList[0];
        }

        /// <summary>
        /// Setup all color options in ComboBoxes for Led
        /// </summary>
        private void InitializeLedColorList()
        {
            // The LED lists follow the same parallel-list rule as ColorsList and ColorNamesList.
            LedColorsList.Clear();
            LedColorNamesList.Clear();

            // Placing Gray at index 0 makes it the value returned by GetLedColorByColorCode and
            // GetLedColorByDisplayName when nothing matches, and the off default set below.
            string gray = StringsHelper.LoadLocalizedString("DCS_ColorGray", CurrentCulture);
            LedColorNamesList.Add(gray);
            LedColorsList.Add(new DcsColor
            {
                ColorName = "Gray",
                ColorDisplayName = gray,
                ColorCode = "#FF808080",
                Index = 6
            });

            string green = StringsHelper.LoadLocalizedString("DCS_ColorGreen", CurrentCulture);
            LedColorNamesList.Add(green);
            LedColorsList.Add(new DcsColor
            {
                ColorName = "Green",
                ColorDisplayName = green,
                ColorCode = "#FF008000",
                Index = 2
            });

            string orange = StringsHelper.LoadLocalizedString("DCS_ColorOrange", CurrentCulture);
            LedColorNamesList.Add(orange);
            LedColorsList.Add(new DcsColor
            {
                ColorName = "Orange",
                ColorDisplayName = orange,
                ColorCode = "#FFFFA500",
                Index = 5
            });

            string red = StringsHelper.LoadLocalizedString("DCS_ColorRed", CurrentCulture);
            LedColorNamesList.Add(red);
            LedColorsList.Add(new DcsColor
            {
                ColorName = "Red",
                ColorDisplayName = red,
                ColorCode = "#FFFF0000",
                Index = 1
            });

            string yellow = StringsHelper.LoadLocalizedString("DCS_ColorYellow", CurrentCulture);
            LedColorNamesList.Add(yellow);
            LedColorsList.Add(new DcsColor
            {
                ColorName = "Yellow",
                ColorDisplayName = yellow,
                ColorCode = "#FFFFFF00",
                Index = 4
            });

            // Raised once both LED lists are complete, mirroring InitializeColorList.
            OnPropertyChanged("LedColorsList");
            OnPropertyChanged("LedColorNamesList");

            // These defaults are picked by position, so they depend on the order of the Add calls
            // above; reordering those entries changes which colours are the defaults.
            OnColorName = LedColorNamesList[1]; //default is green
            OffColorName = LedColorNamesList[0]; //default is gray
        }

        /// <summary>
        /// Setup options for ComboBox. Alignment of the text.
        /// </summary>
        private void InitializeAlignmentOption()
        {
            AlignOptionList.Clear();
            AlignNamesList.Clear();

            // The display texts are loaded first so the option objects below can refer to them by
            // positions 0, 1 and 2.
            AlignNamesList.Add(StringsHelper.LoadLocalizedString("DCS_Vertical", CurrentCulture));
            AlignNamesList.Add(StringsHelper.LoadLocalizedString("DCS_Horizontal", CurrentCulture));
            AlignNamesList.Add(StringsHelper.LoadLocalizedString("DCS_NoTag", CurrentCulture));

            AlignOptionList.Add(new DcsTextboxAlignment
            {
                AlignmentName = "Vertical",
                AlignmentDisplayName = AlignNamesList[0],
                TextAlignment = Orientation.Vertical
            });

            AlignOptionList.Add(new DcsTextboxAlignment
            {
                AlignmentName = "Horizontal",
                AlignmentDisplayName = AlignNamesList[1],
                TextAlignment = Orientation.Horizontal
            });

            // The option with Orientation.None; choosing it makes UpdateAlignmentOption clear both
            // HasTag and IsVertical.
            AlignOptionList.Add(new DcsTextboxAlignment
            {
                AlignmentName = "No tag",
                AlignmentDisplayName = AlignNamesList[2],
                TextAlignment = Orientation.None
            });

            OnPropertyChanged("AlignNamesList");
            OnPropertyChanged("AlignOptionList");

            // Assigning through the property runs UpdateAlignmentOption, which has no textbox to
            // change yet.
            SelectedAlign = AlignNamesList[0];//default is vertical
        }

        /// <summary>
        /// Setup option for True/False list.
        /// </summary>
        private void InitializeBoolList()
        {
            BoolList.Clear();
            BoolList.Add("True");
            BoolList.Add("False");//default is false

            // Assigning through the property runs UpdateBold, which writes nothing while
            // SelectedItem is null.
            SelectedBold = BoolList[1];//selected bold default is false
        }

        /// <summary>
        /// Handles only UPDATE_SELECTED_ITEM. The as-cast turns any content that is not a
        /// CItemViewModel into null, which the SelectedItem setter treats as no selection.
        /// </summary>
        protected override void OnMediatorMessageReceived(MediatorMessage message)
        {
            if (message.MessageID == (int)MediatorMessageEnum.UPDATE_SELECTED_ITEM)
            {
                SelectedItem = message.MessageContents as CItemViewModel;
            }
        }

        /// <summary>
        /// Filter the item type and show the suitable property.
        /// </summary>
        private void SetSelectedItem()
        {
            // With no selection, every flag goes false and every typed reference goes null, so
            // none of the type-specific bindings has a target.
            if (SelectedItem == null)
            {
                IsFrame = false;
                IsLabel = false;
                IsLed = false;
                IsTextAndBox = false;
                IsTextblock = false;
                IsCheckbox = false;
                IsImage = false;
                IsConnection = false;

                SelectedFrame = null;
                SelectedLabel = null;
                SelectedLed = null;
                SelectedTextAndBox = null;
                SelectedTextblock = null;
                SelectedCheckbox = null;
                SelectedImage = null;
                SelectedConnection = null;
            }
            else
            {
                
                // The type tests run in this order and the first match wins. If one tested type
                // derived from another, its instances would go to whichever test comes first.
                if (SelectedItem is CFrameViewModel)
                {
                    IsFrame = true;
                    IsLabel = false;
                    IsLed = false;
                    IsTextAndBox = false;
                    IsTextblock = false;
                    IsCheckbox = false;
                    IsImage = false;
                    IsConnection = false;

                    // The as-cast cannot yield null here because the is test just above passed;
                    // the same holds in each branch below.
                    SelectedFrame = SelectedItem as CFrameViewModel;//Cast
                    SelectedLabel = null;
                    SelectedLed = null;
                    SelectedTextAndBox = null;
                    SelectedTextblock = null;
                    SelectedCheckbox = null;
                    SelectedImage = null;
                    SelectedConnection = null;
                }
                else if (SelectedItem is CLabelViewModel)
                {
                    IsLabel = true;
                    IsFrame = false;
                    IsLed = false;
                    IsTextAndBox = false;
                    IsTextblock = false;
                    IsCheckbox = false;
                    IsImage = false;
                    IsConnection = false;

                    SelectedLabel = SelectedItem as CLabelViewModel;
                    SelectedFrame = null;
                    SelectedLed = null;
                    SelectedTextAndBox = null;
                    SelectedTextblock = null;
                    SelectedCheckbox = null;
                    SelectedImage = null;
                    SelectedConnection = null;

                }
                else if (SelectedItem is CLedViewModel)
                {
                    IsLed = true;
                    IsFrame = false;
                    IsLabel = false;
                    IsTextAndBox = false;
                    IsTextblock = false;
                    IsCheckbox = false;
                    IsImage = false;
                    IsConnection = false;

                    SelectedLed = SelectedItem as CLedViewModel;
                    SelectedFrame = null;
                    SelectedLabel = null;
                    SelectedTextAndBox = null;
                    SelectedTextblock = null;
                    SelectedCheckbox = null;
                    SelectedImage = null;
                    SelectedConnection = null;
                }
                else if (SelectedItem is CTextAndBoxViewModel)
                {
                    IsTextAndBox = true;
                    IsFrame = false;
                    IsLabel = false;
                    IsLed = false;
                    IsTextblock = false;
                    IsCheckbox = false;
                    IsImage = false;
                    IsConnection = false;

                    SelectedTextAndBox = SelectedItem as CTextAndBoxViewModel;
                    SelectedFrame = null;
                    SelectedLabel = null;
                    SelectedLed = null;
                    SelectedTextblock = null;
                    SelectedCheckbox = null;
                    SelectedImage = null;
                    SelectedConnection = null;
                }
                else if (SelectedItem is CTextblockViewModel)
                {
                    IsTextblock = true;
                    IsFrame = false;
                    IsLabel = false;
                    IsLed = false;
                    IsTextAndBox = false;
                    IsCheckbox = false;
                    IsImage = false;
                    IsConnection = false;

                    SelectedTextblock = SelectedItem as CTextblockViewModel;
                    SelectedFrame = null;
                    SelectedLabel = null;
                    SelectedLed = null;
                    SelectedTextAndBox = null;
                    SelectedCheckbox = null;
                    SelectedImage = null;
                    SelectedConnection = null;
                }
                else if (SelectedItem is CCheckboxViewModel)
                {
                    IsCheckbox = true;
                    IsFrame = false;
                    IsLabel = false;
                    IsLed = false;
                    IsTextAndBox = false;
                    IsTextblock = false;
                    IsImage = false;
                    IsConnection = false;

                    SelectedCheckbox = SelectedItem as CCheckboxViewModel;
                    SelectedFrame = null;
                    SelectedLabel = null;
                    SelectedLed = null;
                    SelectedTextAndBox = null;
                    SelectedTextblock = null;
                    SelectedImage = null;
                    SelectedConnection = null;
                }
                else if (SelectedItem is CImageViewModel)
                {
                    IsImage = true;
                    IsFrame = false;
                    IsLabel = false;
                    IsLed = false;
                    IsTextAndBox = false;
                    IsTextblock = false;
                    IsCheckbox = false;
                    IsConnection = false;

                    SelectedImage = SelectedItem as CImageViewModel;
                    SelectedFrame = null;
                    SelectedLabel = null;
                    SelectedLed = null;
                    SelectedTextAndBox = null;
                    SelectedTextblock = null;
                    SelectedCheckbox = null;
                    SelectedConnection = null;
                }
                else if (SelectedItem is CConnectionViewModel)
                {
                    IsConnection = true;
                    IsFrame = false;
                    IsLabel = false;
                    IsLed = false;
                    IsTextAndBox = false;
                    IsTextblock = false;
                    IsCheckbox = false;
                    IsImage = false;

                    SelectedConnection = SelectedItem as CConnectionViewModel;
                    SelectedFrame = null;
                    SelectedLabel = null;
                    SelectedLed = null;
                    SelectedTextAndBox = null;
                    SelectedTextblock = null;
                    SelectedCheckbox = null;
                    SelectedImage = null;

                }
            }

            // The Is* and Selected* properties have plain setters, so all sixteen notifications
            // are raised here once the branches finish, whether or not a value actually changed.
            OnPropertyChanged("IsFrame");
            OnPropertyChanged("IsLabel");
            OnPropertyChanged("IsLed");
            OnPropertyChanged("IsTextAndBox");
            OnPropertyChanged("IsTextblock");
            OnPropertyChanged("IsCheckbox");
            OnPropertyChanged("IsImage");
            OnPropertyChanged("IsConnection");

            OnPropertyChanged("SelectedFrame");
            OnPropertyChanged("SelectedLabel");
            OnPropertyChanged("SelectedLed");
            OnPropertyChanged("SelectedTextAndBox");
            OnPropertyChanged("SelectedTextblock");
            OnPropertyChanged("SelectedCheckbox");
            OnPropertyChanged("SelectedImage");
            OnPropertyChanged("SelectedConnection");

            // This must run after the Selected* typed references are set, because
            // InitializeProperties and the Update* methods dispatch on those references rather
            // than on SelectedItem. The colours it shows are not written back.
            _showingSelection = true;
            InitializeProperties();
            _showingSelection = false;

        }

        /// <summary>
        /// Display other properties of item in ComboBoxes.
        /// </summary>
        private void InitializeProperties()
        {
            // The first non-null typed reference decides what is shown. A frame refreshes only the
            // colour. An image, like an empty selection, matches no branch, so the combo boxes
            // keep whatever they last held.
            if (SelectedFrame != null)
            {
                // An unknown ColorCode falls back to the first entry of ColorsList (Black), so the
                // combo box shows Black. The element keeps its own colour.
                SelectedColorName = GetColorByColorCode(SelectedFrame.ColorCode).ColorDisplayName;
            }
            else if (SelectedLabel != null)
            {
                SelectedColorName = GetColorByColorCode(SelectedLabel.ColorCode).ColorDisplayName;
                // The style setters are not guarded by _showingSelection. Their Update* methods
                // write only when the shown value differs from the element's, and here it always
                // matches, so nothing is written or posted.
                SelectedBold = SelectedLabel.IsBold ? "True" : "False";
                SelectedItalic = SelectedLabel.IsItalic ? "True" : "False";
                SelectedUnderline = SelectedLabel.IsUnderline ? "True" : "False";
            }
            else if (SelectedLed != null)
            {
                SelectedColorName = GetColorByColorCode(SelectedLed.ColorCode).ColorDisplayName;
                SelectedBold = SelectedLed.IsBold ? "True" : "False";
                SelectedItalic = SelectedLed.IsItalic ? "True" : "False";
                SelectedUnderline = SelectedLed.IsUnderline ? "True" : "False";

                // An OnColorCode that is not in LedColorsList displays as Gray, the first LED
                // entry, and stays in the LED. The same holds for OffColorCode below.
                OnColorName = GetLedColorByColorCode(SelectedLed.OnColorCode).ColorDisplayName;
                OffColorName = GetLedColorByColorCode(SelectedLed.OffColorCode).ColorDisplayName;
            }
            else if (SelectedTextAndBox != null)
            {
                // IsVertical takes precedence over the tag flag. IsVertical true gives Vertical
                // whatever HasTag is; otherwise HasTag true gives Horizontal and false gives None.
                // For example, IsVertical false with HasTag true shows the second alignment name.
                Orientation orientation = SelectedTextAndBox.IsVertical ? Orientation.Vertical : (SelectedTextAndBox.HasTag ? Orientation.Horizontal : Orientation.None);
                // Setting SelectedAlign runs UpdateAlignmentOption, which ignores
                // _showingSelection and writes only when the mapped orientation differs from
                // GetTextboxAlignment().
                SelectedAlign = GetAlignmentByEnum(orientation).AlignmentDisplayName;

                SelectedColorName = GetColorByColorCode(SelectedTextAndBox.ColorCode).ColorDisplayName;
                SelectedBold = SelectedTextAndBox.IsBold ? "True" : "False";
                SelectedItalic = SelectedTextAndBox.IsItalic ? "True" : "False";
                SelectedUnderline = SelectedTextAndBox.IsUnderline ? "True" : "False";
            }
            else if (SelectedTextblock != null)
            {
                SelectedColorName = GetColorByColorCode(SelectedTextblock.ColorCode).ColorDisplayName;
                SelectedBold = SelectedTextblock.IsBold ? "True" : "False";
                SelectedItalic = SelectedTextblock.IsItalic ? "True" : "False";
                SelectedUnderline = SelectedTextblock.IsUnderline ? "True" : "False";
            }
            else if (SelectedCheckbox != null)
            {
                SelectedColorName = GetColorByColorCode(SelectedCheckbox.ColorCode).ColorDisplayName;
                SelectedBold = SelectedCheckbox.IsBold ? "True" : "False";
                SelectedItalic = SelectedCheckbox.IsItalic ? "True" : "False";
                SelectedUnderline = SelectedCheckbox.IsUnderline ? "True" : "False";
            }
            else if (SelectedConnection != null)
            {
                SelectedColorName = GetColorByColorCode(SelectedConnection.ColorCode).ColorDisplayName;
                SelectedBold = SelectedConnection.IsBold ? "True" : "False";
                SelectedItalic = SelectedConnection.IsItalic ? "True" : "False";
                SelectedUnderline = SelectedConnection.IsUnderline ? "True" : "False";
            }
        }

        /// <summary>
        /// Get the color object by colorCode.
        /// </summary>
        /// <param name="colorCode"></param>
        /// <returns></returns>
        private DcsColor GetColorByColorCode(string colorCode)
        {
            // The match is an exact, case-sensitive string comparison. "#ff0000ff" does not find
            // Blue and falls back to the first entry, Black, as does a null code.
            DcsColor result = ColorsList.FirstOrDefault(c => c.ColorCode == colorCode);
            if(result != null)
                return result;
            return ColorsList[0];
        }

        /// <summary>
        /// Get the color object by displayName.
        /// </summary>
        /// <param name="displayName"></param>
        /// <returns></returns>
        private DcsColor GetColorByDisplayName(string displayName)
        {
            // Matches on the localized display text, which is what the combo box holds. If two
            // colours had the same translation, the first would always win. Unknown text yields
            // the first entry.
            DcsColor result = ColorsList.FirstOrDefault(c => c.ColorDisplayName == displayName);
            if(result != null)
                return result;
            return ColorsList[0];
        }

        /// <summary>
        /// Get the color object by colorCode in Led Color List.
        /// </summary>
        /// <param name="colorCode"></param>
        /// <returns></returns>
        private DcsColor GetLedColorByColorCode(string colorCode)
        {
            // Follows the same rule over the LED list. The Black and Blue codes, present in
            // ColorsList, are absent here and so also map to Gray.
            DcsColor result = LedColorsList.FirstOrDefault(c => c.ColorCode == colorCode);
            if (result != null)
                return result;
            return LedColorsList[0];
        }

        /// <summary>
        /// Get the color object by displayName in Led Color List.
        /// </summary>
        /// <param name="displayName"></param>
        /// <returns></returns>
        private DcsColor GetLedColorByDisplayName(string displayName)
        {
            // UpdateOnColor and UpdateOffColor use this to turn the chosen display text back into
            // a colour code.
            DcsColor result = LedColorsList.FirstOrDefault(c => c.ColorDisplayName == displayName);
            if (result != null)
                return result;
            return LedColorsList[0];
        }

        /// <summary>
        /// Get the Alignment object by name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private DcsTextboxAlignment GetAlignmentByName(string name)
        {
            // Compares AlignmentDisplayName, not AlignmentName, because SelectedAlign holds
            // localized text. A name such as "Horizontal" only matches if it is also the
            // translation.
            DcsTextboxAlignment result = AlignOptionList.FirstOrDefault(c => c.AlignmentDisplayName == name);
            if (result != null)
                return result;
            return AlignOptionList[0];
        }

        /// <summary>
        /// Get the Alignment object by orientation.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private DcsTextboxAlignment GetAlignmentByEnum(Orientation data)
        {
            // Each Orientation value appears once in AlignOptionList, so the fallback is reached
            // only for a value other than Vertical, Horizontal or None.
            DcsTextboxAlignment result = AlignOptionList.FirstOrDefault(c => c.TextAlignment == data);
            if (result != null)
                return result;
            return AlignOptionList[0];
        }

        /// <summary>
        /// Update the alignment of the text for selected Textbox.
        /// </summary>
        private void UpdateAlignmentOption()
        {
            // The lookup runs even when no textbox is selected; its result is used only inside the
            // branch below.
            DcsTextboxAlignment alignment = GetAlignmentByName(SelectedAlign);
            if (SelectedTextAndBox != null)
            {
                Orientation orientation = SelectedTextAndBox.GetTextboxAlignment();
                Orientation newOrientation = alignment.TextAlignment;
                // Comparing against the element's current orientation keeps a redisplay of the
                // same alignment from changing the textbox or posting CHANGES_OCCURRED.
                if (newOrientation != orientation)
                {
                    // Maps back the way InitializeProperties maps forward: None clears HasTag and
                    // IsVertical, Horizontal sets HasTag only, and Vertical sets both. For
                    // example, choosing the third name sets HasTag false and IsVertical false
                    // before the message is posted.
                    SelectedTextAndBox.HasTag = newOrientation == Orientation.None ? false : true;
                    SelectedTextAndBox.IsVertical = newOrientation == Orientation.Vertical ? true : false;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
            }
        }

        /// <summary>
        /// Update the color of the selected item. The color is chosen from ComboBox.
        /// </summary>
        private void UpdateColor()
        {
            // The typed references, not SelectedItem, pick the branch. Only the first branch whose
            // element exists and whose code differs is applied.
            if (SelectedItem != null && !_showingSelection)
            {
                // For example, choosing the localized red yields "#FFFF0000", while text not found
                // in the list yields Black's code.
                string colorCode = GetColorByDisplayName(this.SelectedColorName).ColorCode;
                // Each branch also requires the element's underlying model (CurrentFrame,
                // CurrentLabel, CurrentItem or CurrentConnection) to be non-null. It skips both
                // the write and the message when the code already matches.
                if (SelectedFrame != null && SelectedFrame.CurrentFrame != null && SelectedFrame.ColorCode != colorCode)
                {
                    SelectedFrame.ColorCode = colorCode;
                    // One message is posted per applied change; when no branch applies, nothing is
                    // posted.
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedLabel != null && SelectedLabel.CurrentLabel != null && SelectedLabel.ColorCode != colorCode)
                {
                    SelectedLabel.ColorCode = colorCode;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedLed != null && SelectedLed.CurrentItem != null && SelectedLed.ColorCode != colorCode)
                {
                    // For an LED this sets ColorCode, which is separate from OnColorCode and
                    // OffColorCode; only UpdateOnColor and UpdateOffColor change those.
                    SelectedLed.ColorCode = colorCode;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedTextAndBox != null && SelectedTextAndBox.CurrentItem != null && SelectedTextAndBox.ColorCode != colorCode)
                {
                    SelectedTextAndBox.ColorCode = colorCode;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedTextblock != null && SelectedTextblock.CurrentItem != null && SelectedTextblock.ColorCode != colorCode)
                {
                    SelectedTextblock.ColorCode = colorCode;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedCheckbox != null && SelectedCheckbox.CurrentItem != null && SelectedCheckbox.ColorCode != colorCode)
                {
                    SelectedCheckbox.ColorCode = colorCode;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedConnection != null && SelectedConnection.CurrentConnection != null && SelectedConnection.ColorCode != colorCode)
                {
                    SelectedConnection.ColorCode = colorCode;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
            }
        }

        /// <summary>
        /// Update the font-weight of the selected item. The value is chosen from ComboBox.
        /// It is true or false.
        /// </summary>
        private void UpdateBold()
        {
            // There is no frame or image branch, so a bold choice made while one of those is
            // selected changes nothing. Unlike UpdateColor, this ignores _showingSelection; during
            // InitializeProperties the shown value equals the element's, so the != test prevents
            // any write.
            if (SelectedItem != null)
            {
                // Only the exact string "True" counts as true; any other value, including null,
                // means false.
                bool checkBold = this.SelectedBold == "True" ? true : false;
                if (SelectedLabel != null && SelectedLabel.CurrentLabel != null && SelectedLabel.IsBold != checkBold)
                {
                    SelectedLabel.IsBold = checkBold;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedLed != null && SelectedLed.CurrentItem != null && SelectedLed.IsBold != checkBold)
                {
                    SelectedLed.IsBold = checkBold;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedTextAndBox != null && SelectedTextAndBox.CurrentItem != null && SelectedTextAndBox.IsBold != checkBold)
                {
                    SelectedTextAndBox.IsBold = checkBold;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedTextblock != null && SelectedTextblock.CurrentItem != null && SelectedTextblock.IsBold != checkBold)
                {
                    SelectedTextblock.IsBold = checkBold;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedCheckbox != null && SelectedCheckbox.CurrentItem != null && SelectedCheckbox.IsBold != checkBold)
                {
                    SelectedCheckbox.IsBold = checkBold;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedConnection != null && SelectedConnection.CurrentConnection != null && SelectedConnection.IsBold != checkBold)
                {
                    SelectedConnection.IsBold = checkBold;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
            }
        }

        /// <summary>
        /// Update the font-style of the selected item. The value is chosen from ComboBox.
        /// It is true or false.
        /// </summary>
        private void UpdateItalic()
        {
            // Same structure and guards as UpdateBold, applied to IsItalic: the first matching
            // element with an existing model and a differing value is changed, then
            // CHANGES_OCCURRED is posted.
            if(SelectedItem != null)
            {
                bool checkItalic = this.SelectedItalic == "True" ? true : false;
                if (SelectedLabel != null && SelectedLabel.CurrentLabel != null && SelectedLabel.IsItalic != checkItalic)
                {
                    SelectedLabel.IsItalic = checkItalic;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedLed != null && SelectedLed.CurrentItem != null && SelectedLed.IsItalic != checkItalic)
                {
                    SelectedLed.IsItalic = checkItalic;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedTextAndBox != null && SelectedTextAndBox.CurrentItem != null && SelectedTextAndBox.IsItalic != checkItalic)
                {
                    SelectedTextAndBox.IsItalic = checkItalic;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedTextblock != null && SelectedTextblock.CurrentItem != null && SelectedTextblock.IsItalic != checkItalic)
                {
                    SelectedTextblock.IsItalic = checkItalic;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedCheckbox != null && SelectedCheckbox.CurrentItem != null && SelectedCheckbox.IsItalic != checkItalic)
                {
                    SelectedCheckbox.IsItalic = checkItalic;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedConnection != null && SelectedConnection.CurrentConnection != null && SelectedConnection.IsItalic != checkItalic)
                {
                    SelectedConnection.IsItalic = checkItalic;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
            }
            
        }

        /// <summary>
        /// Update the text-decoration of the selected item. The value is chosen from ComboBox.
        /// It is true or false.
        /// </summary>
        private void UpdateUnderline()
        {
            // Same as UpdateBold, applied to IsUnderline; frames and images have no branch here
            // either.
            if (SelectedItem != null)
            {
                bool checkUnderline = this.SelectedUnderline == "True" ? true : false;
                if (SelectedLabel != null && SelectedLabel.CurrentLabel != null && SelectedLabel.IsUnderline != checkUnderline)
                {
                    SelectedLabel.IsUnderline = checkUnderline;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedLed != null && SelectedLed.CurrentItem != null && SelectedLed.IsUnderline != checkUnderline)
                {
                    SelectedLed.IsUnderline = checkUnderline;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedTextAndBox != null && SelectedTextAndBox.CurrentItem != null && SelectedTextAndBox.IsUnderline != checkUnderline)
                {
                    SelectedTextAndBox.IsUnderline = checkUnderline;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedTextblock != null && SelectedTextblock.CurrentItem != null && SelectedTextblock.IsUnderline != checkUnderline)
                {
                    SelectedTextblock.IsUnderline = checkUnderline;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedCheckbox != null && SelectedCheckbox.CurrentItem != null && SelectedCheckbox.IsUnderline != checkUnderline)
                {
                    SelectedCheckbox.IsUnderline = checkUnderline;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
                else if (SelectedConnection != null && SelectedConnection.CurrentConnection != null && SelectedConnection.IsUnderline != checkUnderline)
                {
                    SelectedConnection.IsUnderline = checkUnderline;
                    PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
                }
            }
            
        }

        /// <summary>
        /// Update the color of the selected led. The color is chosen from ComboBox.
        /// </summary>
        private void UpdateOnColor()
        {
            // This early return lets InitializeProperties show a fallback name without overwriting
            // the LED's own OnColorCode.
            if (SelectedLed == null || _showingSelection)
            {
                return;
            }
            // For example, the localized orange gives "#FFFFA500", while unknown text gives Gray's
            // code.
            string colorCode = GetLedColorByDisplayName(this.OnColorName).ColorCode;
            if (SelectedLed != null && SelectedLed.CurrentItem != null && SelectedLed.OnColorCode != colorCode)
            {
                // Written and announced only when the LED's CurrentItem exists and the code
                // actually changes.
                SelectedLed.OnColorCode = colorCode;
                PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
            }

        }

        /// <summary>
        /// Update the color of the selected led. The color is chosen from ComboBox.
        /// </summary>
        private void UpdateOffColor()
        {
            // Mirrors UpdateOnColor for OffColorCode, with the same early return while no LED is
            // selected or the panel is being filled.
            if (SelectedLed == null || _showingSelection)
            {
                return;
            }
            // For example, the default off text, the localized gray, gives "#FF808080".
            string colorCode = GetLedColorByDisplayName(this.OffColorName).ColorCode;
            if (SelectedLed != null && SelectedLed.CurrentItem != null && SelectedLed.OffColorCode != colorCode)
            {
                SelectedLed.OffColorCode = colorCode;
                PostMediatorMessage((int)MediatorMessageEnum.CHANGES_OCCURRED);
            }
        }
    }
}
