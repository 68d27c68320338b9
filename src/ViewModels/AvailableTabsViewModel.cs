/*
 * Holds the tab view models of the selected layout and keeps them in step with mediator messages.
 * Layout messages rebuild the list from the layout's Tabs, while 401 and 402 add or remove single
 * tabs. A 301 from elsewhere moves the selection, and LanguageChanged reloads the title. Going the
 * other way, setting Selected posts 301, renaming a tab through a double-click dialog posts 403,
 * and dropping a tab in posts 302 with its index.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ASWpfAppNavigator;
using DCSUIComponent;
using DCS_Common.UIManager;
using WelvaTo.Behavior;
using WelvaTo.Dialogs;
using System.Globalization;
using WelvaTo.Utilities;
using WAIASDCSStringsLibrary;
namespace WelvaTo.ViewModels
{
    /// <summary>
    ///  Permet de gérer l'ensemble des onglets disponibles.
    /// </summary>
    public class AvailableTabsViewModel : ViewModelBase, IDropable
    {
        /// <summary>
        /// Backing list bound to the view. The ViewModelList setter and Drop may replace or
        /// reassign it.
        /// </summary>
        private ObservableCollection<TabViewModel> _vmlist = new ObservableCollection<TabViewModel>(); 
        private DCSUILayout _selectedLayout;
        private bool _isSelected;
        private TabViewModel  _selected;
        /// <summary>
        /// Shared instance returned by Instance(). Every constructor call overwrites it, so the
        /// most recently created view model wins.
        /// </summary>
        private static AvailableTabsViewModel _self;

        #region Properties

        /// <summary>
        ///  Permet d'avoir le Layout actuellement sélectionné.
        /// </summary>
        public DCSUILayout SelectedLayout
        {
            get { return _selectedLayout; }
            set
            {
                _selectedLayout = value;
                OnPropertyChanged("SelectedLayout");

                // Keeps IsSelected derived from the layout, so the view can tell whether a layout
                // is open.
                IsSelected = (_selectedLayout != null);
            }
        }

        /// <summary>
        /// Permet de gérer la sélection.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Permet d'avoir la liste des onglets du Layout sélectionné
        /// </summary>
        public ObservableCollection<TabViewModel> ViewModelList
        {
            get { return _vmlist; }
            set
            {
                _vmlist = value;
                OnPropertyChanged("ViewModelList");
            }
        }

        public TabViewModel Selected
        {
            get
            {
                return _selected;
            }
            set
            {
 
                _selected = value;
                
                // A null selection leaves ActiveTab on the last chosen tab but still posts 301
                // with null.
                if (_selected != null)
                {
                    ActiveTab = _selected;
                    _selected.IsSelected = true;
                }
                OnPropertyChanged("Selected");
                SetSelectedTab(_selected != null ? _selected.CurrentTab : null);
            }
        }

        /// <summary>
        /// Last tab selected with a non-null value. The rename dialog acts on this tab.
        /// </summary>
        public TabViewModel ActiveTab { get; set; }

        #endregion 

        #region Constructor
        public static AvailableTabsViewModel Instance()
        {
            return _self ?? (_self = new AvailableTabsViewModel());
        }

        public CultureInfo CurrentCulture { get; set; }

        public string TabTitle { get; set; }


        /// <summary>
        /// Registers for the layout-open messages (200–202), tab add and remove (401, 402), tab
        /// selection (301) and culture change (103).
        /// </summary>
        public AvailableTabsViewModel()
            : base(DCSMediator.Instance)
        {
            _self = this;
            var langCode = Utility.GetLanguageCode();
            // The CultureInfo constructor throws when the stored code is not a known culture.
            CurrentCulture = new CultureInfo(langCode);
            LoadStrings();

            ViewDblClickCommand = new RelayCommand<string>(ViewDblClickCommandExecute);

            MediatorRegister((int)DCSMessageID.NewLayout);
            MediatorRegister(200);
            MediatorRegister((int)DCSMessageID.UILayoutReady);
            MediatorRegister(401);
            MediatorRegister(402);
            MediatorRegister(301);
            MediatorRegister((int)DCSMessageID.LanguageChanged);
           
        }

        private void LoadStrings()
        {
            if (CurrentCulture == null)
            {
                return;
            }
            TabTitle = StringsHelper.LoadLocalizedString("DCS_TabList", CurrentCulture);
            OnPropertyChanged("TabTitle");
        }
        #endregion

        protected override void OnMediatorMessageReceived(MediatorMessage message)
        {
            //Open the already created Layout to edit it
            if (message.MessageID == 200 || message.MessageID == (int)DCSMessageID.NewLayout || message.MessageID == (int)DCSMessageID.UILayoutReady)
            {
                // Any of the three layout messages replaces the layout and rebuilds the list.
                // Contents that are not a DCSUILayout are ignored.
                var layout = message.MessageContents as DCSUILayout;
                if (layout != null)
                {
                    SelectedLayout = layout;
                    LoadTabList();
                }
            }

            //Add a new tab to the list
            else if (message.MessageID == 401)
            {
                var tab = message.MessageContents as DCSUITab;
                if (tab != null)
                {
                    // The list gets a new DCSUITab built from the one in the message, not the
                    // message object itself.
                    var t = new DCSUITab(tab);
                    var vm = new TabViewModel(t);
                    ViewModelList.Add(vm);
                }
            }
            //Remove a tab in the list
            else if (message.MessageID == 402)
            {
                // The message carries a boxed int index. An index outside the list makes RemoveAt
                // throw.
                var index = message.MessageContents as int?;
                if (index != null)
                {
                    ViewModelList.RemoveAt(index.Value);
                }
            }
            //Follow the tab selected elsewhere; selecting it here posts 301 once more
            else if (message.MessageID == 301)
            {
                var tab = message.MessageContents as DCSUITab;
                // Tabs are matched by Name. Skipping the tab that is already selected stops the
                // repeated 301 from causing another round.
                var vm = tab == null ? null : ViewModelList.FirstOrDefault(t => t.CurrentTab.Name == tab.Name);
                if (vm != null && vm != _selected)
                {
                    Selected = vm;
                }
            }
            else if (message.MessageID == (int)DCSMessageID.LanguageChanged)
            {
                var info = message.MessageContents as CultureInfo;
                if (info != null)
                {
                    CurrentCulture = info;
                    LoadStrings();
                }
            }
        }

        public void SetSelectedTab(DCSUITab obj)
        {
            base.PostMediatorMessage(301, obj);
        }

        public void Remove(TabViewModel i_Item)
        {
            _vmlist.Remove(i_Item);
            OnPropertyChanged("ViewModelList");
        }

        /// <summary>
        /// Clears first, then adds one view model per layout tab in the layout's order. With no
        /// layout the current list is left as it is.
        /// </summary>
        private void LoadTabList()
        {
            if (SelectedLayout == null)
            {
                return;
            }
            ViewModelList.Clear();

            foreach (var tab in SelectedLayout.Tabs)
            {
                TabViewModel tabViewModel = new TabViewModel(tab);
                ViewModelList.Add(tabViewModel);
            }
        }

        #region Commands

        public RelayCommand<string> ViewDblClickCommand { get; set; }

        /// <summary>
        /// Ignores the command parameter. Only a current ActiveTab can be renamed, and the result
        /// is applied in InputDialog_Closed after the modal dialog closes.
        /// </summary>
        private void ViewDblClickCommandExecute(string i_Uri)
        {
            if (ActiveTab == null)
            {
                return;
            }
            var caption = StringsHelper.LoadLocalizedString("DCS_UserInput",CurrentCulture);
            var name = StringsHelper.LoadLocalizedString("DCS_TabName", CurrentCulture);

            var inputDialog = new DCSUserInputDialog();
            var vmodel = (UserInputViewModel)inputDialog.DataContext;
            if (vmodel != null)
            {
                vmodel.Caption = caption;
                vmodel.FieldKey1 = name;
            }

            inputDialog.Closed += InputDialog_Closed;
            inputDialog.ShowDialog();
        }

        void InputDialog_Closed(object sender, System.EventArgs e)
        {
            var dialog = sender as DCSUserInputDialog;
            if (dialog == null)
            {
                return;
            }
            // Unsubscribes right away so the dialog holds no reference to this view model.
            dialog.Closed -= InputDialog_Closed;

            if (dialog.DialogResult == true && dialog.DialogResult.HasValue && this.ActiveTab != null)
            {
                string value = string.Empty;
                var vmodel = (UserInputViewModel)dialog.DataContext;
                if (vmodel != null)
                {
                    value = vmodel.FieldValue1;
                }
                // The new name must differ from every current DisplayName. With tabs "Main" and
                // "Alarms", "Setup" is accepted but "Alarms" is not, and neither is the tab's own
                // current name.
                if (IsTabNameValid(value))
                {
                    this.ActiveTab.CurrentTab.DisplayName = value;
                    this.ActiveTab.DisplayName = value;

                    // Updates the first list entry whose tab Name matches the active tab, which
                    // may be ActiveTab itself.
                    for (int i = 0; i < ViewModelList.Count; ++i)
                    {
                        var tab = ViewModelList[i];
                        if (tab.CurrentTab.Name == this.ActiveTab.CurrentTab.Name)
                        {
                            ViewModelList[i].DisplayName = value;
                            break;
                        }
                    }
                    OnPropertyChanged("ViewModelList");
                    // Sends the renamed tab as 403 so other views can update.
                    base.PostMediatorMessage(403, ActiveTab.CurrentTab);
                }
            }
        }

        private bool IsTabNameValid(string name)
        {
            return this.ViewModelList.All(tb => tb.DisplayName != name);
        }

        #endregion

        #region IDropable Members
        Type IDropable.DataType
        {
            get { return typeof(TabViewModel); }
        }

        void IDropable.Drop(object i_Data, int i_Index)
        {
            TabViewModel vm = i_Data as TabViewModel;
            if (vm == null || vm.CurrentTab == null)
            {
                return;
            }
            // A tab whose Id is already in the list is ignored, so each tab appears at most once.
            var existing = _vmlist.Any(tab => tab.CurrentTab != null && tab.CurrentTab.Id == vm.CurrentTab.Id);
            if (!existing)
            {
                var copy = new TabViewModel();
                copy.Copy(vm);
                // Inserts a fresh view model copied from the dragged one. An index greater than
                // Count makes Insert throw.
                _vmlist.Insert(i_Index, copy);
                // Assigning the same collection still raises the ViewModelList change
                // notification.
                ViewModelList = _vmlist;
                PostMediatorMessage(302, i_Index);                
            }
            
        }



        void IDropable.DropTo(object i_Data, Point i_Position)
        {
        }

        #endregion
    }
}
