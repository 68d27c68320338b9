/*
 * Common base for dialog view models: stores caption, language code and a create flag, builds a
 * CultureInfo from the language code and passes the shared DCSMediator instance to its base. The
 * view registers a result action, and Accept and Cancel report true or false through it.
 */
using System;
using System.Globalization;
using ASWpfAppNavigator;

namespace WelvaTo.ViewModels
{
    public class AsDialogViewModelBase : ViewModelBase
    {
        #region properties

        private string _caption = "";

        public String Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                OnPropertyChanged("Caption");
            }
        }

        public string LanguageCode { get; set; }
        public Boolean IsCreate { get; set; }

        public CultureInfo CurrentCulture { get; set; }

        private Action<bool> SetResult;

        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="caption"></param>
        /// <param name="languageCode"></param>
        /// <param name="isCreate"></param>
        public AsDialogViewModelBase(string caption="", string languageCode="en", Boolean isCreate=true)
            : base(DCSMediator.Instance)
        {
            Caption = caption;
            LanguageCode = languageCode;
            IsCreate = isCreate;
            // The code must name a culture .NET recognises, or the CultureInfo constructor throws.
            CurrentCulture = new CultureInfo(languageCode);
        }

        public void SetUpResultAction(Action<bool> resultAction)
        {
            SetResult = resultAction;
        }

        #endregion



        #region public method

        /// <summary>
        /// accept the dialog result
        /// </summary>
        public void Accept()
        {
            // SetUpResultAction must be called first; otherwise SetResult is null and the call
            // throws.
            SetResult(true);
        }

        /// <summary>
        /// cancel the dialog result
        /// </summary>
        public void Cancel()
        {
            SetResult(false);
        }

        #endregion
    }
}
