/*
 * Builds and refreshes the layout tree's categories (Events, PlcItems, CfgItems, Controls,
 * Components) from cached lists of events, PLC items, configuration items and component names.
 * Three mediator messages drive it. Populate-tree takes configuration items from the state machine
 * canvas. Open-project reloads every list from the saved project file. Identification switches the
 * culture and reloads the localized header. After each data change, LoadCategories rebuilds the
 * category view models from the cached lists, and then LoadConfigItems and LoadSystemSnapshot
 * refill them, finding each category by the name LoadCategories gave it.
 */
using ASSystemDataHelper;
using WAIASDCSUIManager;
using DCS_Common;
using WelvaTo.StateMachine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using ASWpfAppNavigator;
using System.Globalization;
using System.IO;
using WelvaTo.Utilities;

namespace WelvaTo.ViewModels
{
    public class LayoutElementsViewModel : ViewModelBase
    {
        public String ProjectName { get; set; }
        /// <summary>
        /// These cached lists start empty and are replaced by reference when a project is read, so
        /// sorting them also reorders the project object's own lists.
        /// </summary>
        List<string> _activeComponents = new List<string>();
        List<AsEvent> _allEvents = new List<AsEvent>();
        List<AsPlcItem> _allPlcItems = new List<AsPlcItem>();
        List<AsCfgItem> _allCfgItems = new List<AsCfgItem>();
        public AsCfgItemCollection ConfigItems { get; set; }
        public AsSystemSnapshot SystemSnapshot { get; set; }
        /// <summary>
        /// The culture must be set before LoadStrings, which returns early on a null culture.
        /// Categories are built at once from the still-empty lists, so the tree has its five nodes
        /// before any message arrives.
        /// </summary>
        public LayoutElementsViewModel() : base(DCSMediator.Instance)
        {
            CurrentCulture = new CultureInfo(Utility.GetLanguageCode());
            LoadStrings();
            LoadCategories();
            MediatorRegister((int)DCSMessageIdEnum.DCS_POPULATE_TREE);
            MediatorRegister((int)DCSMessageIdEnum.DCS_OPEN_PROJECT);
            MediatorRegister((int)DCSMessageIdEnum.DCS_IDENTIFICATION);
        }

        protected override void OnMediatorMessageReceived(MediatorMessage message)
        {
            switch (message.MessageID)
            {
                case (int)DCSMessageIdEnum.DCS_POPULATE_TREE:
                    // Only configuration items are refreshed here; events, PLC items and
                    // components keep whatever the last opened project supplied.
                    _allCfgItems = StateMachineCanvasViewModel.Instance().ConfigItems;
                    LoadCategories();
                    LoadConfigItems();
                    LoadSystemSnapshot();
                    break;
                case (int)DCSMessageIdEnum.DCS_OPEN_PROJECT:
                    // Only the project's name is used from the message; the data itself is read
                    // again from the file of that name.
                    DcsProject openedProject = message.MessageContents as DcsProject;
                    if (openedProject != null)
                    {
                        ProjectName = openedProject.ProjectName;
                        // Order matters: the cached lists must be filled before LoadCategories
                        // copies them into new categories.
                        SetSystemAndConfigData();
                        LoadCategories();
                        LoadConfigItems();
                        LoadSystemSnapshot();
                    }
                    break;

                case (int)DCSMessageIdEnum.DCS_IDENTIFICATION:
                    CultureInfo culture = message.MessageContents as CultureInfo;
                    if (culture != null)
                    {
                        CurrentCulture = culture;
                        LoadStrings();
                    }
                    break;
            }
        }

        private void LoadStrings()
        {
            if (CurrentCulture == null) return;

            LayoutElements = WAIASDCSStringsLibrary.StringsHelper.LoadLocalizedString("DCS_LayoutElements", CurrentCulture);
            OnPropertyChanged("LayoutElements");
        }

        public CultureInfo CurrentCulture { get; set; }

        public string LayoutElements { get; set; }

        private void SetSystemAndConfigData()
        {
            string destinationDir = Utility.GetDefaultDcsFilesPath();
            // The project is read back from the folder the projects are written to, by name, e.g.
            // "Line1" gives <DCS files folder>\Line1.xml.
            var fileName = Path.Combine(destinationDir, ProjectName + ".xml");
            DcsProject openedProject = DCSUIManager.Instance.ReadProjectFile(fileName);
            // If no project or no snapshot comes back, every cached list keeps its previous
            // contents, so the tree still shows the earlier data.
            if (openedProject != null && openedProject.SystemSnapshot != null)
            {
                _activeComponents = openedProject.SystemSnapshot.Components;
                _allEvents = openedProject.SystemSnapshot.Events;
                _allPlcItems = openedProject.SystemSnapshot.PlcItems;
                AsPlcItemComparer comparer = new AsPlcItemComparer();
                _allPlcItems.Sort(comparer);
                _allCfgItems = openedProject.ConfigurationItems;
                AsCfgItemComparer cfgComparer = new AsCfgItemComparer();
                _allCfgItems.Sort(cfgComparer);
            }
        }

        private void LoadConfigItems()
        {
            CategoryViewModel categoryViewModel = Categories.FirstOrDefault(c => c.CategoryName == "CfgItems");
            if (categoryViewModel == null || categoryViewModel.CurrentCategory == null) return;
            Category category = categoryViewModel.CurrentCategory;
            // An empty list leaves the category's current items in place rather than clearing
            // them.
            if (_allCfgItems.Count > 0)
            {
                category.CfgItems.Clear();
                category.CfgItems.AddRange(_allCfgItems);
            }
        }

        private void LoadSystemSnapshot()
        {
            // Categories are filled in the order Events, PlcItems, Components, and each lookup
            // returns early, so a missing Events category also skips the other two.
            CategoryViewModel categoryViewModel = Categories.FirstOrDefault(c => c.CategoryName == "Events");
            if (categoryViewModel == null || categoryViewModel.CurrentCategory == null) return;
            Category category = categoryViewModel.CurrentCategory;
            if (_allEvents.Count > 0)
            {
                category.Events.Clear();
                category.Events.AddRange(_allEvents);
            } 
            categoryViewModel = Categories.FirstOrDefault(c => c.CategoryName == "PlcItems");
            if (categoryViewModel == null || categoryViewModel.CurrentCategory == null) return;
            category = categoryViewModel.CurrentCategory;
            if (_allPlcItems.Count > 0)
            {
                category.PlcItems.Clear();
                category.PlcItems.AddRange(_allPlcItems);
            }
            categoryViewModel = Categories.FirstOrDefault(c => c.CategoryName == "Components");
            if (categoryViewModel == null || categoryViewModel.CurrentCategory == null) return;
            category = categoryViewModel.CurrentCategory;
            if (_activeComponents.Count > 0)
            {
                category.Components.Clear();
                category.Components.AddRange(_activeComponents);
            }
          
        }

        /// <summary>
        /// Replacing the collection raises a change notification, but LoadCategories edits it in
        /// place and relies on the collection's own change events.
        /// </summary>
        ObservableCollection<CategoryViewModel> _categories = new ObservableCollection<CategoryViewModel>();
        public ObservableCollection<CategoryViewModel> Categories
        {
            get { return _categories; }
            set
            {
                _categories = value;
                OnPropertyChanged("Categories");
            }
        }

        

        private void LoadCategories()
        {
            // Clearing and re-adding gives fresh CategoryViewModel objects on every call. These
            // names are the keys the Load methods search for, so renaming one here breaks those
            // lookups.
            Categories.Clear();
            Category c1 = new Category("Events", ElementType.Events);

            if (_allEvents.Count > 0)
            {
                c1.Events.AddRange(_allEvents);
            }

            CategoryViewModel m1 = new CategoryViewModel(c1);
            Categories.Add(m1);
            Category c2 = new Category("PlcItems", ElementType.PlcItems);

            if (_allPlcItems.Count > 0)
            {
                c2.PlcItems.AddRange(_allPlcItems);
            }

            CategoryViewModel m2 = new CategoryViewModel(c2);
            Categories.Add(m2);
            Category c3 = new Category("CfgItems", ElementType.CfgItems);
            if (_allCfgItems.Count > 0)
            {
                c3.CfgItems.AddRange(_allCfgItems);
            }

            CategoryViewModel m3 = new CategoryViewModel(c3);
            Categories.Add(m3);
            // The Controls category gets no items from this class.
            Category c4 = new Category("Controls", ElementType.Controls);
            CategoryViewModel m4 = new CategoryViewModel(c4);
            Categories.Add(m4);
            Category c5 = new Category("Components", ElementType.Components);

            if (_activeComponents.Count > 0)
            {
                c5.Components.AddRange(_activeComponents);
            }

            CategoryViewModel m5 = new CategoryViewModel(c5);
            Categories.Add(m5);
          }
    }
}
