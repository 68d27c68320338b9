/*
 * Tests the configuration portal view model from the start view models. Open writes a project with
 * three configuration items to the test folder, selects it and moves the canvas to the
 * configuration view, and each test then drives the portal's fields and commands. Commands that
 * may show a message box run through OpensWindow, which reports the attempt by catching the failed
 * load of PresentationFramework, so a test can assert that a confirmation was asked without any
 * window appearing. Rows flattens the list into strings, so one assert checks order, numbering,
 * type spelling and default values together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using AS_DynamicCellSUpervisorData;
using DCSUIComponent;
using WAIASDCSUIManager;
using WelvaTo.Configuration;
using WelvaTo.ViewModels;
using Xunit;

namespace WelvaTo.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// From the start: the project "Cell" (items Speed, alpha, Mode; Speed used by the state
        /// machine's entry action) is written to the folder, selected in the project list, and the
        /// state-machine canvas goes to the configuration. The layout's tab is added afterwards,
        /// since the layout designer's tabs are WPF controls.
        /// </summary>
        private static ConfigurationPortalViewModel Open(out MainViewModels start, out DcsProject project, out string folder)
        {
            // Each call gives fresh view models and a fresh folder.
            start = Start.New(out folder);
            project = new DcsProject("Cell");
            project.ConfigurationItems.Add(new AsCfgItem { Name = "Speed", ValueType = "Integer", DefaultValue = "5" });
            project.ConfigurationItems.Add(new AsCfgItem { Name = "alpha", ValueType = "string", DefaultValue = "a" });
            project.ConfigurationItems.Add(new AsCfgItem { Name = "Mode", ValueType = "CHAR", DefaultValue = "M", Editable = true });
            AS_State state = new AS_State("Run", DCS_StateType.NORMAL);
            // The entry action reads Speed as a configuration item, which puts Speed in use by the
            // state machine.
            state.StageList.Add(new AS_EntryStage(new List<AS_Data> { new AS_Data("Speed", DCS_DataObjectType.ConfigurationItem) }));
            project.StateMachine = new AS_StateMachine("Cell");
            project.StateMachine.StateList.Add(state);
            // Cell.xml in the folder is the file Save later overwrites and ReadProjectFile reads
            // back.
            DCSUIManager.Instance.WriteProjectToFile(project, Path.Combine(folder, "Cell.xml"));
            start.ProjectPortal.Selected = new ProjectViewModel(project);
            // One empty tab, so tests can put layout items at Tabs[0].
            project.Layout.Tabs.Add(new DCSUITab());
            // Switches the hub to the configuration visual state, which the first test checks.
            start.StateMachineCanvas.GoToConfigCommand.Execute(null);
            return start.ConfigurationPortal;
        }

        /// <summary>
        /// Runs a command whose path may show a message box; no window can open on this test
        /// machine (WPF does not load), so an attempt shows as the missing WPF assembly.
        /// </summary>
        private static bool OpensWindow(Action command)
        {
            // Returns false when the command finishes; any other exception passes up and fails the
            // test.
            try
            {
                command();
                return false;
            }
            catch (FileNotFoundException e) when (e.Message.Contains("PresentationFramework"))
            {
                return true;
            }
        }

        private static string[] Rows(ConfigurationPortalViewModel config)
        {
            // Each row becomes "count name type default", for example "1 alpha STRING a".
            return config.ViewModelList.Select(r => r.Count + " " + r.ItemName + " " + r.ValueType + " " + r.DefaultValue).ToArray();
        }

        [Fact]
        public void TheSelectedProjectsItemsAreListedSortedAndNumbered()
        {
            MainViewModels start; DcsProject project; string folder;
            ConfigurationPortalViewModel config = Open(out start, out project, out folder);

            Assert.Equal("ConfigurationViewState", start.Hub.VisualStateName);
            Assert.Equal("Cell", config.ProjectName);
            // alpha comes before Mode and Speed, so the list is not sorted by character code. Rows
            // are numbered from 1, and types are upper-cased: Integer becomes INTEGER.
            Assert.Equal(new[] { "1 alpha STRING a", "2 Mode CHAR M", "3 Speed INTEGER 5" }, Rows(config));
            Assert.False(config.IsDirty);
        }

        [Fact]
        public void AddPutsTheNewItemInOrderSelectedAndCutsACharDefault()
        {
            MainViewModels start; DcsProject project; string folder;
            ConfigurationPortalViewModel config = Open(out start, out project, out folder);

            config.ItemName = "Beta";
            config.ValueType = "CHAR";
            // The CHAR default xy is cut to its first character, x.
            config.DefaultValue = "xy";
            config.IsEditable = true;
            config.AddCommand.Execute(null);

            Assert.Equal(new[] { "1 alpha STRING a", "2 Beta CHAR x", "3 Mode CHAR M", "4 Speed INTEGER 5" }, Rows(config));
            Assert.Equal("Beta", config.SelectedCfgItem.ItemName);
            Assert.True(config.SelectedCfgItem.IsEditable);
            Assert.True(config.IsDirty);
            // Add cannot run again straight after adding with the same entries.
            Assert.False(config.AddCommand.CanExecute(null));

            config.ItemName = "Mode";
            // A name already listed asks through a window and adds no row, so the count stays at
            // 4.
            Assert.True(OpensWindow(() => config.AddCommand.Execute(null)));
            Assert.Equal(4, config.ViewModelList.Count);
        }

        [Fact]
        public void SelectingARowFillsTheFieldsAndUpdateWritesThemBack()
        {
            MainViewModels start; DcsProject project; string folder;
            ConfigurationPortalViewModel config = Open(out start, out project, out folder);

            // Selecting a row copies its values into the editing fields.
            config.SelectedCfgItem = config.ViewModelList[0];
            Assert.Equal(new object[] { "alpha", "STRING", "a", false }, new object[] { config.ItemName, config.ValueType, config.DefaultValue, config.IsEditable });

            config.ItemName = "Alpha";
            config.DefaultValue = "b";
            config.IsEditable = true;
            // alpha is not used anywhere, so Update writes at once without a window.
            Assert.False(OpensWindow(() => config.EditCommand.Execute(null)));

            Assert.Equal("1 Alpha STRING b", Rows(config)[0]);
            Assert.True(config.ViewModelList[0].IsEditable);
            Assert.True(config.IsDirty);
        }

        /// <summary>
        /// Update of an item in use by the state machine or the layout asks first (a window);
        /// so does a new name already in use; others are written at once.
        /// </summary>
        [Theory]
        [InlineData("Speed", "Speed", "", true)]
        [InlineData("Speed", "Velocity", "", true)]
        [InlineData("Mode", "Mode", "transition", true)]
        [InlineData("Mode", "Mode", "layout", true)]
        [InlineData("Mode", "Mode", "layout-other-item", false)]
        [InlineData("Mode", "alpha", "", true)]
        public void UpdateOfAnItemInUseOrToANameInUseAsksFirst(string row, string newName, string use, bool asks)
        {
            MainViewModels start; DcsProject project; string folder;
            ConfigurationPortalViewModel config = Open(out start, out project, out folder);
            // Speed is in use by the entry action. Mode is put in use by a transition trigger or a
            // layout box named Mode; a box naming another item, or renaming Mode to alpha, covers
            // the remaining cases.
            if (use == "transition")
            {
                AS_DataTrigger trigger = new AS_DataTrigger(new AS_Data("Mode", DCS_DataObjectType.ConfigurationItem), new AS_Data("x"), DCS_TriggerCondition.EQ);
                AS_Transition transition = new AS_Transition("Run", new List<AS_Trigger> { trigger }, null);
                project.StateMachine.StateList[0].StageList.Add(new AS_TransitionStage(new List<AS_Transition> { transition }));
            }
            else if (use.StartsWith("layout"))
            {
                string name = use == "layout" ? "Mode" : "Other";
                // A text box bound by name to a configuration item counts as layout use; with the
                // name Other, Mode stays unused.
                project.Layout.Tabs[0].Items.Add(new DCSUIItemTextBox { UIData = new DCSUIData { Name = name, SourceType = UIDataType.ConfigurationItem } });
            }

            config.SelectedCfgItem = config.ViewModelList.First(r => r.ItemName == row);
            config.ItemName = newName;
            config.DefaultValue = "Z";

            Assert.Equal(asks, OpensWindow(() => config.EditCommand.Execute(null)));
            // The row shows the new name and value Z only when no window was asked for.
            Assert.Equal(!asks, config.ViewModelList.Any(r => r.ItemName == newName && r.DefaultValue == "Z"));
        }

        /// <summary>
        /// Save runs after its confirmation (a window), so the test runs what the confirmation's
        /// OK runs.
        /// </summary>
        [Fact]
        public void SaveWritesTheItemsToTheProjectFileTheDesignerAndTheLayout()
        {
            MainViewModels start; DcsProject project; string folder;
            ConfigurationPortalViewModel config = Open(out start, out project, out folder);
            // The box is bound to Beta before Beta exists; Save fills its value and editable flag
            // from the new item.
            DCSUIItemTextBox box = new DCSUIItemTextBox { UIData = new DCSUIData { Name = "Beta", SourceType = UIDataType.ConfigurationItem } };
            project.Layout.Tabs[0].Items.Add(box);
            config.ItemName = "Beta";
            config.DefaultValue = "7";
            config.IsEditable = true;
            config.AddCommand.Execute(null);

            // SaveConfigurations is private and is what the confirmation's OK runs; reflection
            // calls it without the window.
            typeof(ConfigurationPortalViewModel).GetMethod("SaveConfigurations", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(config, null);

            string[] names = { "alpha", "Beta", "Mode", "Speed" };
            DcsProject saved = DCSUIManager.Instance.ReadProjectFile(Path.Combine(folder, "Cell.xml"));
            // The file, the canvas's items and the layout's CfgItems category all receive the
            // items, and the first two in sorted order.
            Assert.Equal(names, saved.ConfigurationItems.Select(i => i.Name));
            Assert.Equal(names, start.StateMachineCanvas.ConfigItems.Select(i => i.Name));
            Assert.Contains(start.LayoutElements.Categories.First(c => c.CategoryName == "CfgItems").CurrentCategory.CfgItems, i => i.Name == "Beta");
            Assert.Equal(new object[] { "7", true, "7", true }, new object[] { box.ItemValue, box.IsEditable, box.UIData.ItemValue, box.UIData.IsEditable });
            // A save clears the unsaved-changes flag.
            Assert.False(config.IsDirty);
        }

        [Fact]
        public void SaveAsWritesTheRowsToTheSampleFile()
        {
            MainViewModels start; DcsProject project; string folder;
            ConfigurationPortalViewModel config = Open(out start, out project, out folder);
            config.ItemName = "Beta";
            config.AddCommand.Execute(null);
            // The sample file goes to the documents folder: here one under the test's folder.
            string home = Environment.GetEnvironmentVariable("HOME");
            Environment.SetEnvironmentVariable("HOME", folder);
            Directory.CreateDirectory(Path.Combine(folder, "Documents"));
            string sample;
            try
            {
                config.SaveAsCommand.Execute(null);
                sample = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Automation Server System", "SampleConfiguration.xml"));
            }
            finally
            {
                // HOME is restored even when the save throws, so later tests use the real
                // documents folder.
                Environment.SetEnvironmentVariable("HOME", home);
            }

            // The sample file lists the item names in the portal's sorted order under Name
            // elements.
            Assert.Equal(new[] { "alpha", "Beta", "Mode", "Speed" }, XDocument.Parse(sample).Descendants("Name").Select(e => e.Value));
        }

        [Fact]
        public void BackShowsTheDesignerAndAsksFirstWhenThereAreUnsavedChanges()
        {
            MainViewModels start; DcsProject project; string folder;
            ConfigurationPortalViewModel config = Open(out start, out project, out folder);

            config.ItemName = "Beta";
            config.AddCommand.Execute(null);
            // Beta is unsaved, so Back asks first and the view stays on the configuration state.
            Assert.True(OpensWindow(() => config.GoBackCommand.Execute(null)));
            Assert.Equal("ConfigurationViewState", start.Hub.VisualStateName);

            // Clearing IsDirty lets Back switch straight to the state-machine design view.
            config.IsDirty = false;
            config.GoBackCommand.Execute(null);
            Assert.Equal("StateMachineDesignViewState", start.Hub.VisualStateName);
        }
    }
}
