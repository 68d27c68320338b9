/*
 * Backs the layout editor's operation panel: it tracks the item selected on the canvas, exposes
 * localized button labels, and turns button presses into mediator messages. Selection arrives
 * through the selection-fired message and background changes through the background-image message.
 * The enable state of the delete and align commands comes from the stored selection and from the
 * CanvasViewModel singleton. Every command posts its message with a null payload, so no selection
 * or other data is sent from here.
 */
using ASWpfAppNavigator;
using DCS_Common;
using WelvaTo.Utilities;
using WAIASDCSStringsLibrary;
using System.Globalization;

namespace WelvaTo.ViewModels
{
    public class LayoutOperationPanelViewModel : ViewModelBase
    {
        private CItemViewModel _selectedItem;
        public CItemViewModel SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // HasSelection and HasMultipleSelection are derived, so they are re-announced with
                // every selection change. HasMultipleSelection reads the canvas each time, and
                // bindings re-read it only when a notification for it fires.
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
                OnPropertyChanged("HasSelection");
                OnPropertyChanged("HasMultipleSelection");
            }
        }
       
        public bool HasSelection
        {
            get { return SelectedItem != null; }
        }
        
        public bool HasMultipleSelection
        {
            get { return CanvasViewModel.Instance().HasMultipleSelection(); }
        }
        public bool HasBackgroundImage
        {
            get { return CanvasViewModel.Instance().HasBackgroundImage; }
        }

        public RelayCommand DeleteControlCommand { get; set; }
        public RelayCommand AlignTopCommand { get; set; }
        public RelayCommand AlignLeftCommand { get; set; }
        public RelayCommand SelectBackgroundCommand { get; set; }
        public RelayCommand RemoveBackgroundCommand { get; set; }
        public LayoutOperationPanelViewModel() : base(DCSMediator.Instance)
        {
            // Labels are loaded once here in the startup language. This panel does not register
            // for the identification message, so a later culture change does not reach them.
            string lang = Utility.GetLanguageCode();
            CurrentCulture = new System.Globalization.CultureInfo(lang);
            LoadStrings();
            DeleteControlCommand = new RelayCommand(p => OnDeleteControl(), p => CanDeleteControl());
            AlignTopCommand = new RelayCommand(p => OnAlignTop(), p => CanAlignTop());
            AlignLeftCommand = new RelayCommand(p => OnAlignLeft(), p => CanAlignLeft());
            // The two background commands pass no can-execute predicate, unlike delete and align.
            SelectBackgroundCommand = new RelayCommand(p => OnSelectBackground(), null);
            RemoveBackgroundCommand = new RelayCommand(p => OnRemoveBackground(), null);
            MediatorRegister((int)DCSMessageIdEnum.DCS_SELECTION_FIRED);
            MediatorRegister((int)DCSMessageIdEnum.DCS_BACKGROUNDIMAGE_CHANGED);
        }

        public CultureInfo CurrentCulture { get; set; }

        public string Delete { get; set; }
        public string AlignTop { get; set; }

        public string AlignLeft { get; set; }

        public string ChangeTitle { get; set; }

        public string RemoveTitle { get; set; }

        public string BackgroundTitle { get; set; }
       
        private void LoadStrings()
        {
            if (CurrentCulture == null) return;

            Delete = StringsHelper.LoadLocalizedString("DCS_Delete", CurrentCulture);
            AlignTop = StringsHelper.LoadLocalizedString("DCS_AlignTop", CurrentCulture);
            AlignLeft = StringsHelper.LoadLocalizedString("DCS_AlignLeft", CurrentCulture);
            ChangeTitle = StringsHelper.LoadLocalizedString("DCS_Change", CurrentCulture);
            RemoveTitle = StringsHelper.LoadLocalizedString("DCS_Remove", CurrentCulture);
            BackgroundTitle = StringsHelper.LoadLocalizedString("DCS_Background", CurrentCulture);
            OnPropertyChanged("Delete");
            OnPropertyChanged("AlignTop");
            OnPropertyChanged("AlignLeft");
            OnPropertyChanged("ChangeTitle");
            OnPropertyChanged("RemoveTitle");
            OnPropertyChanged("BackgroundTitle");
        }

        protected override void OnMediatorMessageReceived(MediatorMessage message)
        {
            switch (message.MessageID)
            {
                case (int)DCSMessageIdEnum.DCS_SELECTION_FIRED:
                    // A payload that is not a CItemViewModel, including null, clears the
                    // selection.
                    SelectedItem = message.MessageContents as CItemViewModel;
                    break;

                case (int)DCSMessageIdEnum.DCS_BACKGROUNDIMAGE_CHANGED:
                    OnPropertyChanged("HasBackgroundImage");
                    break;               
            }
        }

        private bool CanDeleteControl()
        {
            return HasSelection;
        }

        private void OnDeleteControl()
        {
            // Deletion is only enabled when SelectedItem is non-null; the message itself does not
            // say which item to delete.
            PostMediatorMessage((int)DCSMessageIdEnum.DCS_DELETE_CONTROLF, null);  
        }



        private bool CanAlignTop()
        {
            // Both align commands need the canvas to report a multiple selection.
            return CanvasViewModel.Instance().HasMultipleSelection();
        }

        private void OnAlignTop()
        {
            PostMediatorMessage((int)DCSMessageIdEnum.DCS_ALIGN_TOP, null); 
        }

        private bool CanAlignLeft()
        {
            return CanvasViewModel.Instance().HasMultipleSelection();
        }

        private void OnAlignLeft()
        {
            PostMediatorMessage((int)DCSMessageIdEnum.DCS_ALIGN_LEFT, null); 
        }

        private void OnSelectBackground()
        {
            PostMediatorMessage((int)DCSMessageIdEnum.DCS_BACKGROUND, null);
        }

        private void OnRemoveBackground()
        {
            PostMediatorMessage((int)DCSMessageIdEnum.DCS_REMOVE_BACKGROUND, null);
        }
    }
}
