/*
 * Covers the layout designer's tab strip (CanvasContainer), its tab list (AvailableTabs), the
 * canvas and the element tree, all reached through one set of view models from Start.New.
 * OpenLayout selects a fresh project named Cell, and AddTab puts each tab into the layout before
 * posting 401. The tests then select, rename, drag or delete tabs by the same posts and interfaces
 * the views use. They read back the layout, the list, the canvas and the saved Cell.xml.
 */
using System.IO;
using System.Linq;
using ASSystemDataHelper;
using DCS_Common;
using DCS_Common.UIManager;
using DCSUIComponent;
using WAIASDCSUIManager;
using WelvaTo.Behavior;
using WelvaTo.StateMachine;
using WelvaTo.ViewModels;
using Xunit;

namespace WelvaTo.Tests
{
    /// <summary>
    /// The layout designer's tabs and element tree. The strip's tab items (DCSTabItem) hold a WPF
    /// picture and can't be made here, so a test opens an empty layout and adds its tabs as the
    /// strip's add does: into the layout's tabs, then 401.
    /// </summary>
    public class LayoutTabsTests
    {
        private static DcsProject OpenLayout(MainViewModels start, params string[] tabNames)
        {
            DcsProject project = new DcsProject("Cell");
            // The project is selected before any tab is posted, and tabs then follow in the order
            // given, so A is at 0 and B at 1.
            start.ProjectPortal.SetSelectedProject(project);
            foreach (string name in tabNames)
            {
                AddTab(start, project, name);
            }
            return project;
        }

        private static DCSUITab AddTab(MainViewModels start, DcsProject project, string name)
        {
            DCSUITab tab = new DCSUITab(name);
            project.Layout.Tabs.Add(tab);
            // A post to CanvasContainer also fills AvailableTabs, which the tests read right
            // after.
            start.CanvasContainer.PostMediatorMessage(401, tab);
            return tab;
        }

        [Fact]
        public void NewLayoutStartsEmptyAndLeavesThePreviousLayoutItsTabs()
        {
            string folder;
            MainViewModels start = Start.New(out folder);
            DcsProject previous = OpenLayout(start, "Main");

            DcsProject fresh = new DcsProject("Fresh");
            // The new layout arrives by message, not by selecting a project. The previous layout
            // must keep its one tab while the list and the strip empty out.
            start.ProjectPortal.PostMediatorMessage((int)DCSMessageID.NewLayout, fresh.Layout);

            Assert.Equal("Main", Assert.Single(previous.Layout.Tabs).DisplayName);
            Assert.Empty(fresh.Layout.Tabs);
            Assert.Empty(start.AvailableTabs.ViewModelList);
            // With no tab left to select, the strip's index is -1.
            Assert.Equal(-1, start.CanvasContainer.SelectedTabIndex);
            Assert.Equal("Fresh", start.CanvasContainer.LayoutName);
        }

        [Fact]
        public void SelectingATabInTheStripOrTheListSelectsItInTheOtherAndOnTheCanvas()
        {
            string folder;
            MainViewModels start = Start.New(out folder);
            DcsProject project = OpenLayout(start, "A", "B");

            // Setting the strip's index selects the same tab in the list and makes the layout's
            // own tab the canvas's CurrentTab.
            start.CanvasContainer.SelectedTabIndex = 1;
            Assert.Equal("B", start.AvailableTabs.Selected.DisplayName);
            Assert.Same(project.Layout.Tabs[1], CanvasViewModel.Instance().CurrentTab);

            // The list's entries wrap copies; the strip and the canvas keep the layout's own tab.
            start.AvailableTabs.Selected = start.AvailableTabs.ViewModelList[0];
            Assert.Same(project.Layout.Tabs[0], start.CanvasContainer.SelectedTab);
            Assert.Same(project.Layout.Tabs[0], CanvasViewModel.Instance().CurrentTab);
        }

        [Fact]
        public void RenamedTabReachesTheLayoutAndTheProjectFileAndANewTabUnderItsOldNameIsAnotherTab()
        {
            string folder;
            MainViewModels start = Start.New(out folder);
            DcsProject project = OpenLayout(start, "A", "B");

            // What the rename prompt's OK does: the entry's tab takes the name, 403 tells the strip.
            DCSUITab renamed = start.AvailableTabs.ViewModelList[0].CurrentTab;
            renamed.DisplayName = "Renamed";
            // This post carries the rename from the list entry's tab to the layout's own tab and
            // writes Cell.xml, as the next asserts show.
            start.AvailableTabs.PostMediatorMessage(403, renamed);

            Assert.Equal("Renamed", project.Layout.Tabs[0].DisplayName);
            DcsProject saved = DCSUIManager.Instance.ReadProjectFile(Path.Combine(folder, "Cell.xml"));
            Assert.Equal(new[] { "Renamed", "B" }, saved.Layout.Tabs.Select(t => t.DisplayName));

            // A new tab under the old name is another tab: the list selects it for the strip and the canvas.
            DCSUITab added = AddTab(start, project, "A");
            // The new tab is list entry 2, after Renamed and B, and selecting it reaches the strip
            // and the canvas as that tab object.
            start.AvailableTabs.Selected = start.AvailableTabs.ViewModelList[2];
            Assert.Same(added, start.CanvasContainer.SelectedTab);
            Assert.Same(added, CanvasViewModel.Instance().CurrentTab);
        }

        [Fact]
        public void DraggingATabInTheListMovesItThereOnceAndSavesTheLayout()
        {
            string folder;
            MainViewModels start = Start.New(out folder);
            DcsProject project = OpenLayout(start, "A", "B", "C");
            TabViewModel dragged = start.AvailableTabs.ViewModelList[0];
            start.AvailableTabs.Selected = dragged;

            // What the list's drop behaviour does: the item leaves its place, then drops at 1.
            ((IDragable)dragged).Remove(dragged);
            ((IDropable)start.AvailableTabs).Drop(dragged, 1);

            // Remove followed by Drop at 1 leaves exactly one A in the list, now between B and C.
            Assert.Equal(new[] { "B", "A", "C" }, start.AvailableTabs.ViewModelList.Select(t => t.DisplayName));
            // The strip holds none of these tabs here, so it moves nothing: no null item, no tab twice.
            Assert.Empty(start.CanvasContainer.TabCollection);
            DcsProject saved = DCSUIManager.Instance.ReadProjectFile(Path.Combine(folder, "Cell.xml"));
            // The file read back still lists A, B, C; only the list's order changed.
            Assert.Equal(new[] { "A", "B", "C" }, saved.Layout.Tabs.Select(t => t.DisplayName));
        }

        [Fact]
        public void DeletedTabLeavesTheListAtItsIndex()
        {
            string folder;
            MainViewModels start = Start.New(out folder);
            OpenLayout(start, "A", "B", "C");

            // The message carries a tab index. Index 1 removes B and leaves A and C.
            start.CanvasContainer.PostMediatorMessage(402, 1);

            Assert.Equal(new[] { "A", "C" }, start.AvailableTabs.ViewModelList.Select(t => t.DisplayName));
        }

        [Fact]
        public void ElementTreeShowsTheOpenedProjectAndFollowsTheSavedConfiguration()
        {
            string folder;
            MainViewModels start = Start.New(out folder);
            DcsProject project = new DcsProject("Cell");
            AsEvent ev = new AsEvent { EventName = "Start" };
            ev.FieldsList.Add(new AsEventField { FieldName = "Speed", FieldType = "Int32" });
            project.SystemSnapshot.Events.Add(ev);
            project.SystemSnapshot.PlcItems.Add(new AsPlcItem { Name = "Valve", ValueType = "Bool" });
            project.SystemSnapshot.Components.Add("Robot");
            project.ConfigurationItems.Add(new AsCfgItem { Name = "Cycle", ValueType = "Int" });
            DCSUIManager.Instance.WriteProjectToFile(project, Path.Combine(folder, "Cell.xml"));

            start.ProjectPortal.SetSelectedProject(project);

            Assert.Equal(WAIASDCSStringsLibrary.StringsHelper.LoadLocalizedString("DCS_LayoutElements", new System.Globalization.CultureInfo("en")), start.LayoutElements.LayoutElements);
            // Each category is opened while the dictionary is built, because opening makes its
            // children. The keys are the category names.
            var tree = start.LayoutElements.Categories.ToDictionary(c => c.CategoryName, c => { c.IsExpanded = true; return c.Children; });
            EventViewModel shownEvent = Assert.IsType<EventViewModel>(Assert.Single(tree["Events"]));
            shownEvent.IsExpanded = true;
            // Event fields and PLC items both show their name and type joined by " , ".
            Assert.Equal("Speed , Int32", Assert.IsType<EventFieldViewModel>(Assert.Single(shownEvent.Children)).DisplayName);
            Assert.Equal("Valve , Bool", Assert.IsType<PlcItemViewModel>(Assert.Single(tree["PlcItems"])).Display);
            Assert.Equal("CfgItemViewModel", Assert.Single(tree["CfgItems"]).GetType().Name);
            // Controls holds the three entries Label, Image and Frame, in that order.
            Assert.Equal(new[] { "Label", "Image", "Frame" }, tree["Controls"].Select(c => c.Name));
            Assert.Equal("Robot", Assert.Single(tree["Components"]).Name);

            // After the state machine canvas's items are replaced and DCS_POPULATE_TREE is posted,
            // CfgItems shows these two items, not the project's one.
            StateMachineCanvasViewModel.Instance().ConfigItems = new AsCfgItemCollection { new AsCfgItem { Name = "A" }, new AsCfgItem { Name = "B" } };
            start.ConfigurationPortal.PostMediatorMessage((int)DCSMessageIdEnum.DCS_POPULATE_TREE);
            CategoryViewModel cfgItems = start.LayoutElements.Categories.Single(c => c.CategoryName == "CfgItems");
            cfgItems.IsExpanded = true;
            Assert.Equal(2, cfgItems.Children.Count);
        }
    }
}
