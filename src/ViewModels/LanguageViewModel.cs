/*
 * Wraps a CultureInfo as one language choice, exposing its native name for display and its IETF
 * tag as the language code.
 */
using ASWpfAppNavigator;
using System.Globalization;

namespace WelvaTo.ViewModels
{
    public class LanguageViewModel : ViewModelBase
    {
        #region Constructors

        public LanguageViewModel()
            : base(DCSMediator.Instance)
        {
            this.Culture = new System.Globalization.CultureInfo("en");
        }

        public LanguageViewModel(CultureInfo cinfo)
            : base(DCSMediator.Instance)
        {
            // A null culture falls back to English, as the parameterless constructor does.
            this.Culture = cinfo == null ? new CultureInfo("en") : cinfo;
        }

        #endregion Constructors

        #region Properties

        public CultureInfo Culture { get; set; }

        public string DisplayName
        {
            get { return this.Culture.NativeName; }
        }

        public string LanguageCode
        {
            // For example, a culture built from "en" yields "en".
            get { return this.Culture.IetfLanguageTag; }
        }

        #endregion Properties

    }
}
