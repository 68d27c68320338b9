/*
 * Keeps a layout's tab strip in step with its model tabs and with the rest of the app through
 * mediator messages. Two parallel sequences are kept in the same order: the model tab list and the
 * bound collection of strip items, matched by an item's Tag equal to the tab's Name. A layout
 * message loads the tabs, selection travels as message 301, moves as 302 and renames as 403, and
 * adding or deleting goes through modal dialogs whose Closed handlers finish the work. Add,
 * delete, move and rename then post the design-change message, which this class also receives and
 * turns into a layout-changed message that carries the current layout. Every strip item shows the
 * same static canvas.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ASWpfAppNavigator;
using DCSUIComponent;
using WelvaTo.Dialogs;
using WelvaTo.Utilities;
using WAIASDCSStringsLibrary;
using WAIASDCSUIManager;
using System.Globalization;
using DCS_Common.UIManager;

namespace WelvaTo.ViewModels
{
    public class CanvasContainerViewModel : ViewModelBase
    {
        /// <summary>
        /// One canvas shared by every instance and used as the content of every strip item; tabs
        /// differ only by the canvas's CurrentTab.
        /// </summary>
        public static CanvasViewModel Canvas = new CanvasViewModel();

        #region Fields
        
        /// <summary>
        /// Model tabs, in the same order as _tabCollection, so one index addresses both; after
        /// LoadTabs this is the layout's own Tabs list, not a copy.
        /// </summary>
        private List<DCSUITab> _tabsList = new List<DCSUITab>();
        private ObservableCollection<DCSTabItem> _tabCollection = new ObservableCollection<DCSTabItem>();
        /// <summary>
        /// -1 means no tab is selected.
        /// </summary>
        private int _selectedTabIndex = -1;
        private string _visualStateName;
        private DCSUILayout _currentLayout;
        private DCSUITab _selectedTab;

        #endregion Fields

        #region Properties
        
        public string VisualStateName
        {
            get { return _visualStateName; }
            set
            {
                // The equality check skips change notices when the same state is set again.
                if (_visualStateName == value) return;
                _visualStateName = value;
                OnPropertyChanged("VisualStateName");
            }
        }
        
        public DCSUILayout CurrentLayout
        {
            get { return _currentLayout; }
            set {
                _currentLayout = value;
                OnPropertyChanged("CurrentLayout");
                // LayoutName is derived from the layout, so it is raised here as well.
                OnPropertyChanged("LayoutName");
            }
        }

        public string LayoutName
        {
            get { return _currentLayout != null ? _currentLayout.Name : string.Empty; }
        }

        public List<DCSUITab> TabsList
        {
            get { return _tabsList; }
            // A null value empties the current list in place instead of replacing it, and no
            // change notice is raised either way.
            set
            {
                if (value == null)
                {
                    _tabsList.Clear();
                    return;
                }
                _tabsList = value;
            }
        }

        public ObservableCollection<DCSTabItem> TabCollection
        {
            get { return _tabCollection; }
            set
            {
                _tabCollection = value;
                OnPropertyChanged("TabCollection");
            }
        }

        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                if (value == _selectedTabIndex) return;
                _selectedTabIndex = value;
                OnPropertyChanged("SelectedTabIndex");
                // The range check keeps an index of -1, or one past the end of the list, from
                // posting; otherwise the tab at that index is announced to the other views.
                if (_selectedTabIndex != -1 && _tabsList.Count > _selectedTabIndex)
                    PostMediatorMessage(301, _tabsList[_selectedTabIndex]);
            }
        }

        public DCSUITab SelectedTab
        {
            get { return _selectedTab; }
            // There is no equality check, so every assignment notifies and resets the canvas tab.
            set
            {
                _selectedTab = value;
                OnPropertyChanged("SelectedTab");
                // The shared canvas shows the selected tab.
                Canvas.CurrentTab = value;
            }
        }

        public string CurrentTabName { get; set; }
        public bool AddNewLayout { get; set; }
        public CultureInfo CurrentCulture { get; set; }
        public string AddTabTitle { get; set; }

        public RelayCommand<string> DeleteCommand { get; set; }
        public RelayCommand<string> AddTabCommand { get; set; }

        #endregion Properties

        #region Constructor

        public CanvasContainerViewModel()
            : base(DCSMediator.Instance)
        {
            Name = "CanvasContainerViewModel";
            VisualStateName = "CanvasViewState";

            // The culture must exist before LoadStrings, which does nothing while it is null.
            var languageCode = Utility.GetLanguageCode();
            CurrentCulture = new CultureInfo(languageCode);
            LoadStrings();

            DeleteCommand = new RelayCommand<string>(OnDeleteTab);
            AddTabCommand = new RelayCommand<string>(OnAddTab);

            // Subscribes to the message IDs handled in OnMediatorMessageReceived: 201 and 202 for
            // a layout, 301 and 302 for a tab selection or move, 403 for a rename, 207 for a
            // layout change and 103 for a language change.
            MediatorRegister((int)DCSMessageID.NewLayout);
            MediatorRegister((int)DCSMessageID.UILayoutReady);
            MediatorRegister(301);
            MediatorRegister(302);
            MediatorRegister(403);
            MediatorRegister(MediatorMessages.LAYOUTDESIGNDATACHANGE);
            MediatorRegister((int)DCSMessageID.LanguageChanged);
        }
        
        private void LoadStrings()
        {
            // AddTabTitle is an auto-property, so its change is raised by hand after each load.
            if (CurrentCulture != null) 
            {
                AddTabTitle = StringsHelper.LoadLocalizedString("DCS_AddTab", CurrentCulture);
                OnPropertyChanged("AddTabTitle");
            }
        }

        #endregion Constructor

        #region Overrides

        protected override void OnMediatorMessageReceived(MediatorMessage message)
        {
            switch (message.MessageID)
            {
                case (int)DCSMessageID.NewLayout:
                    // The flag is set before LoadTabs, which reads it to attach a fresh empty list
                    // instead of showing the layout's tabs; it stays set even when the contents
                    // are not a layout.
                    AddNewLayout = true;
                    var newLayout = message.MessageContents as DCSUILayout;
                    if (newLayout != null)
                    {
                        CurrentLayout = newLayout;
                        LoadTabs();
                    }
                    return;
                case (int)DCSMessageID.UILayoutReady:
                    AddNewLayout = false;
                    var currentLayout = message.MessageContents as DCSUILayout;
                    if (currentLayout != null)
                    {
                        CurrentLayout = currentLayout;
                        LoadTabs();
                    }
                    return;
                case 301:
                    var tabItem = message.MessageContents as DCSUITab;
                    // The comparison by reference drops the echo: the setter below posts 301 with
                    // the layout's own tab, which by then equals SelectedTab.
                    if (tabItem != null && SelectedTab != tabItem)
                    {
                        // The layout's own tab with that key (Name): the list sends copies.
                        SelectedTab = _tabsList.FirstOrDefault(t => t.Name == tabItem.Name) ?? tabItem;
                        SelectedTabIndex = GetTabIndex(tabItem.Name);
                    }
                    return;
                case 302:
                    int? tabIndexPost = message.MessageContents as int?;
                    // Without a selected tab there is nothing to move, but the design-change
                    // message is still posted below.
                    if (tabIndexPost.HasValue && SelectedTab != null)
                    {
                        //Move Tab
                        DCSTabItem currentTabItem = null;
                        int tabIndex = -1;
                        // The selected tab is found by Tag, and the same index is used in
                        // _tabsList because the two sequences share their order.
                        for (int index = 0; index < TabCollection.Count; index++)
                        {
                            DCSTabItem item = TabCollection[index];
                            if (item.Tag != SelectedTab.Name) continue;
                            currentTabItem = item;
                            tabIndex = index;
                            break;
                        }
                        if (tabIndex != -1 && currentTabItem != null)
                        {
                            // Taken before the removal, which may change the strip's selection.
                            var movedTab = _tabsList[tabIndex];
                            TabCollection.RemoveAt(tabIndex);
                            _tabsList.RemoveAt(tabIndex);
                            // The target index applies after the removal. For example, with A, B,
                            // C and B moved to 2: removing index 1 leaves A, C, and inserting at 2
                            // gives A, C, B.
                            TabCollection.Insert(tabIndexPost.Value, currentTabItem);
                            _tabsList.Insert(tabIndexPost.Value, movedTab);
                            // The moved tab stays the selected one in the strip.
                            SelectedTabIndex = tabIndexPost.Value;
                        }

                        //Update tabIndex for all tabs
                        int counter = 0;
                        // Renumbering keeps each tab's TabIndex equal to its position, so the
                        // moved example above ends with 0, 1, 2.
                        foreach (var uiTab in _tabsList)
                        {
                            uiTab.TabIndex = counter;
                            counter++;
                        }
                    }
                    PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
                    return;
                case 403:
                    var tab = message.MessageContents as DCSUITab;
                    if (tab != null)
                    {
                        // UpdateTab renames the strip item; the loop then renames every model tab
                        // with that Name.
                        UpdateTab(tab);
                        // The list renames a copy; the layout's own tab takes the name.
                        foreach (var layoutTab in _tabsList.Where(t => t.Name == tab.Name))
                            layoutTab.DisplayName = tab.DisplayName;
                        PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
                    }
                    return;
                case MediatorMessages.LAYOUTDESIGNDATACHANGE:
                    // Every change of the layout is written to the project file.
                    PostMediatorMessage((int)DCSMessageID.LayoutChanged, CurrentLayout);
                    return;
                case (int)DCSMessageID.LanguageChanged:
                    var ci = message.MessageContents as CultureInfo;
                    if (ci != null)
                    {
                        CurrentCulture = ci;
                        LoadStrings();
                    }
                    return;
            }
        }

        /// <summary>
        /// Returns the strip position whose Tag matches, or -1.
        /// </summary>
        int GetTabIndex(string name)
        {
            // With exactly one item, 0 is returned without comparing the name, so a delete on a
            // one-tab strip always removes that tab.
            if (TabCollection.Count == 1)
                return 0;
            for (int counter = 0; counter < TabCollection.Count; counter++)
            {
                DCSTabItem tabItem = TabCollection[counter];
                if (tabItem.Tag == name)
                    return counter;
            }
            return -1;
        }

        /// <summary>
        /// Returns the shown name of the strip item with that Tag, or an empty string when none
        /// matches.
        /// </summary>
        string GetTabDisplayName(string name)
        {
            for (int counter = 0; counter < TabCollection.Count; counter++)
            {
                DCSTabItem tabItem = TabCollection[counter];
                if (tabItem.Tag == name)
                    return tabItem.TabName;
            }
            return string.Empty;
        }

        void UpdateTab(DCSUITab item)
        {
            if (item == null)
                return;
            //Update Tab Name
            int tabIndex = -1;
            DCSTabItem currentTabItem = null;
            for (int index = 0; index < TabCollection.Count; index++)
            {
                DCSTabItem tabItem = TabCollection[index];
                if (tabItem.Tag != item.Name) continue;
                TabCollection[index].TabName = item.DisplayName;
                tabIndex = index;
                currentTabItem = tabItem;
                break;
            }
            //refresh tab
            if (tabIndex == -1) return;
            // Removing and reinserting the same item raises collection events, so the strip
            // redraws the item with its new TabName.
            TabCollection.RemoveAt(tabIndex);
            TabCollection.Insert(tabIndex, currentTabItem);
        }

        #region MediatorHelper Methods

        void OnAddTab(object iObj)
        {
            ShowUserInputDialog();
        }

        void OnDeleteTab(object iObj)
        {
            // The name is kept in CurrentTabName because the delete happens later, in the
            // confirmation dialog's Closed handler.
            var iName = iObj as string;
            CurrentTabName = iName;
            var caption = StringsHelper.LoadLocalizedString("DCS_DeleteConfirmation", CurrentCulture);
            var displayName = GetTabDisplayName(iName);
            var text = string.Format(StringsHelper.LoadLocalizedString("DCS_Msg_Tab_DeleteConfirmation", CurrentCulture), 
                displayName);
            var msgBox = new DCSMessageBox();
            // The dialog's view model is read from its DataContext to set the localized caption
            // and the text that contains the tab's shown name.
            var vm = (DCSMessageBoxViewModel)msgBox.DataContext;
            if (vm != null)
            {
                vm.Caption = caption;
                vm.Text = text;
            }
            // The handler unsubscribes itself when the dialog closes.
            msgBox.Closed += ConfirmationDialog_Closed;
            msgBox.ShowDialog();
        }

        void DeleteTab(string name)
        {
            // The strip index also indexes _tabsList because both are kept in the same order.
            var tabIndex = GetTabIndex(name);
            if (tabIndex == -1) return;
            var tabItem = _tabsList[tabIndex];
            TabCollection.RemoveAt(tabIndex);
            _tabsList.RemoveAt(tabIndex);
            DCSUIManager.Instance.RemoveTab(tabItem);

            // The tab to the left takes the selection. With A, B, C, deleting B (index 1) selects
            // A at 0; deleting A (index 0) leaves nothing selected, even when tabs remain.
            if (tabIndex > 0)
            {
                // SelectedTab is set first, so the 301 posted by the index setter carries that
                // same tab and is ignored by the 301 handler.
                SelectedTab = _tabsList[tabIndex-1];
                SelectedTabIndex = tabIndex-1;
            }
            else
            {
                SelectedTab = null;
                SelectedTabIndex = -1;
                Canvas.CurrentTab = null;
            }
            // The removed position is sent with 402 so that listeners can drop the matching entry.
            PostMediatorMessage(402, tabIndex);
            PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
        }

        private void ConfirmationDialog_Closed(object sender, EventArgs e)
        {
            var dlg = sender as DCSMessageBox;
            if (dlg == null) return;
            dlg.Closed -= ConfirmationDialog_Closed;
            // Only a true DialogResult confirms; null or false leaves the tab in place.
            if (dlg.DialogResult == null || (dlg.DialogResult != null && dlg.DialogResult == false)) return;
            DeleteTab(CurrentTabName);
        }
        
        private void InputDialog_Closed(object sender, EventArgs e)
        {
            var dlg = sender as DCSUserInputDialog;
            if (dlg == null) return;
            dlg.Closed -= InputDialog_Closed;
            // Cancel, a null result, an empty name or a null view model ends the flow without
            // adding anything.
            if (dlg.DialogResult == null || (dlg.DialogResult != null && dlg.DialogResult == false)) return;
            var name = string.Empty;
            var vm = (UserInputViewModel)dlg.DataContext;
            if (vm != null)
            {
                name = vm.FieldValue1;
            }
            if (string.IsNullOrEmpty(name)) return;
            // A duplicate shown name brings up the warning, whose OK reopens the input dialog;
            // this repeats until a unique name is entered or a dialog is cancelled.
            if (IsTabNameValid(name))
            {
                AddTab(name);
            }
            else
            {
                ShowWarningMessage(name);
            }
        }

        bool IsTabNameValid(string name)
        {
            // The names are compared by the ordinal, case-sensitive string equality, so "Tab" and
            // "tab" are both accepted.
            return TabCollection.All(tb => tb.TabName != name);
        }

        private void AddTab(string name)
        {
            // The new tab goes at the end, so its TabIndex is the old count; with three tabs it
            // gets 3.
            var count = _tabsList.Count;
            var newTab = new DCSUITab(name)
                  {
                      TabIndex = count,
                      LayoutId = CurrentLayout.Id,
                      LayoutName = CurrentLayout.Name
                  };
            _tabsList.Add(newTab);
            DCSUIManager.Instance.AddTab(newTab);
            
            var tabItem = new DCSTabItem
                              {
                                  TabName = newTab.DisplayName,
                                  TabContent = Canvas,
                                  Tag = newTab.Name
                              };
            TabCollection.Add(tabItem);
            // Listeners are told of the new tab before its selection and the general change
            // notice 207, so the tab list can select it too.
            PostMediatorMessage(401, newTab);
            SelectedTab = newTab;
            // The new item is the last in the strip, so its index is Count - 1.
            SelectedTabIndex = TabCollection.Count - 1;

            PostMediatorMessage(MediatorMessages.LAYOUTDESIGNDATACHANGE, null);
        }

        void ShowUserInputDialog()
        {
            string caption = StringsHelper.LoadLocalizedString("DCS_UserInput", CurrentCulture);
            string name = StringsHelper.LoadLocalizedString("DCS_TabName", CurrentCulture);
            var userInputDlg = new DCSUserInputDialog();
            var vm = (UserInputViewModel)userInputDlg.DataContext;
            if (vm != null)
            {
                vm.Caption = caption;
                vm.FieldKey1 = name;
            }
            userInputDlg.Closed += InputDialog_Closed;
            userInputDlg.ShowDialog();
        }

        private void ShowWarningMessage(string name)
        {
            string caption = StringsHelper.LoadLocalizedString("DCS_Warning", CurrentCulture);
            string text = string.Format(StringsHelper.LoadLocalizedString("DCS_Msg_NameInUse", CurrentCulture), 
                name);
            var msgBox = new DCSMessageBox();
            var vm = (DCSMessageBoxViewModel)msgBox.DataContext;
            if (vm != null)
            {
                vm.Caption = caption;
                vm.Text = text;
                // The warning's view model gets the same caption and text setup as the delete
                // confirmation, plus Visible set to true.
                vm.Visible = true;
            }
            msgBox.Closed += WarningDialog_Closed;
            msgBox.ShowDialog();
        }

        private void WarningDialog_Closed(object sender, EventArgs e)
        {
            var dlg = sender as DCSMessageBox;
            if (dlg == null) return;
            dlg.Closed -= WarningDialog_Closed;
            // Only OK reopens the input dialog; closing the warning any other way ends the add.
            if (dlg.DialogResult == null || (dlg.DialogResult != null && dlg.DialogResult == false)) return;
            ShowUserInputDialog();
        }
        
        #endregion MediatorHelper Methods

        private void LoadTabs()
        {
            // The strip is cleared first; every item is then rebuilt from the model tabs, and each
            // shows the shared canvas.
            TabCollection.Clear();
            if (!AddNewLayout)
            {
                // The layout's own list is used, so later moves, adds and deletes change the
                // layout directly.
                _tabsList = CurrentLayout.Tabs;
                foreach(var tab in _tabsList)
                    TabCollection.Add(new DCSTabItem
                    {
                        TabName = tab.DisplayName,
                        TabContent = Canvas,
                        Tag = tab.Name
                    });
                // If the index was already 0, this setter posts nothing, which is why the first
                // tab is announced again below.
                SelectedTabIndex = 0;
            }
            else
            {
                // For a new layout a new empty list is attached to the layout, so later additions
                // go into that layout.
                _tabsList = new List<DCSUITab>();
                CurrentLayout.Tabs = _tabsList;
            }
            // A message 301 for the first tab selects it here and in every other view; an empty
            // list leaves no selection, which covers a new layout.
            if (_tabsList.Count > 0)
            {
                PostMediatorMessage(301, _tabsList[0]);   
            }
            else
            {
                SelectedTabIndex = -1;
            }
        }
        
        #endregion Overrides
    }
}
