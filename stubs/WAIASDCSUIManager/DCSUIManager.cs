// Stand-in for the maker's WAIASDCSUIManager.DCSUIManager, written from its callers in src/: it
// keeps the current project and writes and reads whole projects as XML files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using ASSystemDataHelper;
using AS_DynamicCellSUpervisorData;
using DCSUIComponent;

namespace WAIASDCSUIManager
{
    public class DCSUIManager
    {
        private static readonly DCSUIManager _instance = new DCSUIManager();
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(DcsProject));
        private DcsProject _currentProject;

        public static DCSUIManager Instance
        {
            get { return _instance; }
        }

        public void SetCurrentProject(DcsProject project)
        {
            _currentProject = project;
        }

        public DcsProject GetCurrentProject()
        {
            return _currentProject;
        }

        public bool WriteProjectToFile(DcsProject project, string filePath)
        {
            try
            {
                project.UpdatedOn = DateTime.Now;
                using (StreamWriter writer = new StreamWriter(filePath))
                {
                    _serializer.Serialize(writer, project);
                }
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidOperationException || ex is ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// The project of the file, or null for a file that holds no project.
        /// </summary>
        public DcsProject ReadProjectFile(string filePath)
        {
            DcsProject project;
            try
            {
                using (XmlReader reader = XmlReader.Create(filePath))
                {
                    if (!_serializer.CanDeserialize(reader))
                    {
                        return null;
                    }
                    project = (DcsProject)_serializer.Deserialize(reader);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidOperationException || ex is XmlException || ex is ArgumentException)
            {
                return null;
            }
            RestoreStateReferences(project.StateMachine);
            foreach (AsEvent evt in project.SystemSnapshot.Events)
            {
                RestoreFieldParents(evt.FieldsList, null);
            }
            return project;
        }

        /// <summary>
        /// The current project's state machine as its file holds it.
        /// </summary>
        public AS_StateMachine ReLoadStateMachine()
        {
            if (_currentProject == null)
            {
                return null;
            }
            DcsProject saved = ReadProjectFile(Path.Combine(_currentProject.FilePath ?? string.Empty, _currentProject.ProjectName + ".xml"));
            return saved == null ? null : saved.StateMachine;
        }

        public void AddTab(DCSUITab tab)
        {
            List<DCSUITab> tabs = CurrentTabs();
            if (tabs != null && !tabs.Contains(tab))
            {
                tabs.Add(tab);
            }
        }

        public void RemoveTab(DCSUITab tab)
        {
            List<DCSUITab> tabs = CurrentTabs();
            if (tabs != null)
            {
                tabs.Remove(tab);
            }
        }

        /// <summary>
        /// The data shown by the elements of the current project's layout.
        /// </summary>
        public List<DCSUIData> GetAvailableUIData()
        {
            return LayoutItems().Where(i => i.UIData != null).Select(i => i.UIData).ToList();
        }

        /// <summary>
        /// The data of the current project's layout elements that the user may edit.
        /// </summary>
        public List<DCSUIData> GetEditableItems()
        {
            return LayoutItems().Where(i => i.UIData != null && i.IsEditable).Select(i => i.UIData).ToList();
        }

        private List<DCSUITab> CurrentTabs()
        {
            return _currentProject == null || _currentProject.Layout == null ? null : _currentProject.Layout.Tabs;
        }

        private IEnumerable<DCSUIItem> LayoutItems()
        {
            List<DCSUITab> tabs = CurrentTabs();
            return tabs == null ? Enumerable.Empty<DCSUIItem>() : tabs.SelectMany(t => t.Items);
        }

        private static void RestoreStateReferences(AS_StateMachine stateMachine)
        {
            if (stateMachine == null)
            {
                return;
            }
            foreach (AS_TransitionStage stage in stateMachine.StateList.SelectMany(s => s.StageList).OfType<AS_TransitionStage>())
            {
                foreach (AS_Transition transition in stage.TransitionList)
                {
                    AS_State destination = stateMachine.StateList.FirstOrDefault(s => s.Name == transition.destinationName);
                    if (destination != null)
                    {
                        transition.destinationState = destination;
                    }
                }
            }
        }

        private static void RestoreFieldParents(List<AsEventField> fields, AsEventField parent)
        {
            foreach (AsEventField field in fields)
            {
                field.ParentObject = parent;
                RestoreFieldParents(field.Fields, field);
            }
        }
    }
}
