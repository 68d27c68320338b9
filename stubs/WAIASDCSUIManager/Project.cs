// Stand-in for the maker's WAIASDCSUIManager library (projects and their configuration items),
// written from its callers in src/.
using System;
using System.Collections.Generic;
using ASSystemDataHelper;
using AS_DynamicCellSUpervisorData;
using DCSUIComponent;

namespace WAIASDCSUIManager
{
    public enum ElementType
    {
        Events,
        PlcItems,
        CfgItems,
        Controls,
        Components
    }

    /// <summary>
    /// A designer project: its state machine, layout, configuration items and the system snapshot
    /// it was made from. A new project starts with an empty layout of its name.
    /// </summary>
    public class DcsProject
    {
        public DcsProject()
        {
            ConfigurationItems = new AsCfgItemCollection();
            SystemSnapshot = new AsSystemSnapshot();
        }

        public DcsProject(string projectName)
            : this(projectName, null)
        {
        }

        public DcsProject(string projectName, string cellId)
            : this()
        {
            ProjectName = projectName;
            CellId = cellId;
            StateMachineName = projectName;
            LayoutName = projectName;
            CreatedBy = Environment.UserName;
            CreatedOn = DateTime.Now;
            UpdatedOn = CreatedOn;
            Layout = new DCSUILayout { Name = projectName, CreatedBy = CreatedBy, CreatedOn = CreatedOn, UpdatedOn = CreatedOn };
        }

        public string ProjectName { get; set; }

        public string CellId { get; set; }

        public string Comments { get; set; }

        /// <summary>
        /// The folder that holds the project file.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// The project's picture: that of its layout.
        /// </summary>
        public string ImageString
        {
            get { return Layout == null ? null : Layout.ImageString; }
            set { }
        }

        public string LayoutName { get; set; }

        public string StateMachineName { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreatedOn { get; set; }

        public DateTime UpdatedOn { get; set; }

        public DCSUILayout Layout { get; set; }

        public AS_StateMachine StateMachine { get; set; }

        public AsSystemSnapshot SystemSnapshot { get; set; }

        public AsCfgItemCollection ConfigurationItems { get; set; }
    }

    public class AsCfgItem
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string ValueType { get; set; }

        public string DefaultValue { get; set; }

        public bool Editable { get; set; }
    }

    public class AsCfgItemCollection : List<AsCfgItem>
    {
    }

    public class AsCfgItemComparer : IComparer<AsCfgItem>
    {
        public int Compare(AsCfgItem x, AsCfgItem y)
        {
            return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
