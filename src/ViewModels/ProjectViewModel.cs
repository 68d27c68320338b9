/*
 * Holds the view models behind a project portal screen and its details panel.
 * `ProjectPortalViewModel` loads every project XML file from the default project folder into a
 * list of `ProjectViewModel` items. It saves the current project to `<folder>\<ProjectName>.xml`
 * when mediator messages ask for it, and runs the New and Save As dialogs. Choosing a list item
 * goes through `SetSelectedProject`, which tells `DCSUIManager` and posts `ProjectSelection`.
 * `ProjectDetailsViewModel` listens for `ProjectSelection` to show that project. After the user
 * confirms a delete, it posts `ProjectDelete`, which the portal handles by removing the file and
 * the list item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using ASWpfAppNavigator;
using DCSUIComponent;
using WAIASDCSUIManager;
using WAIASDCSStringsLibrary;
using WelvaTo.Dialogs;
using WelvaTo.StateMachineDialogs;
using WelvaTo.Utilities;
using WelvaTo.StateMachine;
using System.IO;
using System.Linq;

using DCS_Common.UIManager;
using DCS_Common;

namespace WelvaTo.ViewModels
{
  /// <summary>
  /// One entry in the portal's project list, pairing a `DcsProject` with the name and icon shown
  /// for it.
  /// </summary>
  public class ProjectViewModel : ViewModelBase
  {
    private bool _isSelected = false;

    /// <summary>
    /// Builds a placeholder project named "New Project" and starts it as selected. Setting
    /// `IsSelected` also raises change notice for `ProjectIcon`.
    /// </summary>
    public ProjectViewModel()
        : base(DCSMediator.Instance)
    {
      CurrentProject = new DcsProject("New Project");
      ProjectName = "New Project";
      IsSelected = true;
    }

    /// <summary>
    /// A null project is tolerated: the name falls back to "New Project" while `CurrentProject`
    /// stays null, and `IsSelected` stays false.
    /// </summary>
    public ProjectViewModel(DcsProject project)
        : base(DCSMediator.Instance)
    {
      CurrentProject = project;
      // `ProjectName` is a snapshot taken here. Renaming `CurrentProject` later does not change
      // it, and its setter raises no notification.
      ProjectName = (CurrentProject == null) ? "New Project" : CurrentProject.ProjectName;
    }

    public string FilePath { get; set; }

    public DcsProject CurrentProject { get; set; }

    /// <summary>
    /// Not cached: every read decodes the image again through `GetProjectIcon`.
    /// </summary>
    public BitmapImage ProjectIcon
    {
      get { return GetProjectIcon(); }
    }

    public string ProjectName { get; set; }


    /// <summary>
    /// The setter notifies even when the value is unchanged. It also notifies `ProjectIcon`, so
    /// bound views fetch the icon again.
    /// </summary>
    public bool IsSelected
    {
      get
      {
        return _isSelected;
      }
      set
      {
        _isSelected = value;
        OnPropertyChanged("IsSelected");
        OnPropertyChanged("ProjectIcon");
      }
    }

    /// <summary>
    /// Uses the layout's image string when the project, its layout and that string are all present.
    /// Otherwise it returns the teal logo resource. Any exception while decoding also falls back to
    /// the same resource with the same arguments.
    /// </summary>
    private BitmapImage GetProjectIcon()
    {
      try
      {
        if ((CurrentProject != null) &&
          (CurrentProject.Layout != null) &&
          (!string.IsNullOrEmpty(CurrentProject.Layout.ImageString)))
        {
          return CurrentProject.Layout.ImageString.StringToBitmapImage();
        }
        else
        {
          return Utility.LoadImageFromResourceBrush("IconTealLogo_xaml", 96, 32);
        }
      }
      catch (Exception)
      {
        return Utility.LoadImageFromResourceBrush("IconTealLogo_xaml", 96, 32);
      }
    }
  }

  /// <summary>
  /// Details panel for the project picked in the portal, kept in step through mediator messages
  /// rather than direct references.
  /// </summary>
  public class ProjectDetailsViewModel : ViewModelBase
  {
    private DcsProject _selectedProject;

    /// <summary>
    /// No equality check. Each assignment raises notices for the three computed properties that
    /// read `_selectedProject`, so they refresh together.
    /// </summary>
    public DcsProject SelectedProject
    {
      get { return _selectedProject; }
      set
      {
        _selectedProject = value;
        OnPropertyChanged("SelectedProject");
        OnPropertyChanged("ProjectName");
        OnPropertyChanged("IsProjectSelected");
        OnPropertyChanged("ThumbNail");
      }
    }

    public string ProjectName
    {
      get
      {
        if (_selectedProject != null)
        {
          return _selectedProject.ProjectName;
        }
        return string.Empty;
      }
    }

    /// <summary>
    /// Reads the project's own `ImageString`, not the layout's one used by `ProjectIcon`, and the
    /// decode here is not inside a try block.
    /// </summary>
    public BitmapImage ThumbNail
    {
      get
      {
        if ((SelectedProject == null) || (string.IsNullOrEmpty(SelectedProject.ImageString)))
        { return Utility.LoadImageFromResourceBrush("IconTealLogo_xaml", 96, 32); }

        return SelectedProject.ImageString.StringToBitmapImage();
      }
    }

    public bool IsProjectSelected
    {
      get { return (SelectedProject != null) ? true : false; }
    }

    /// <summary>
    /// Static handle set by the constructor, so it points at the most recently built instance.
    /// </summary>
    private static ProjectDetailsViewModel _self;

    /// <summary>
    /// Returns null until the constructor has run once. Building another instance replaces the one
    /// returned.
    /// </summary>
    public static ProjectDetailsViewModel Instance()
    {
      return _self;
    }
    /// <summary>
    /// The culture must be set before `LoadStrings`, which returns early when `CurrentCulture` is
    /// null.
    /// </summary>
    public ProjectDetailsViewModel()
        : base(DCSMediator.Instance)
    {
      _self = this;

      //CultureInfo
      string langCode = Utility.GetLanguageCode();
      CurrentCulture = new CultureInfo(langCode);
      LoadStrings();

      // The command is enabled only while a project is selected, matching the `SelectedProject`
      // use inside `OnDeleteProject`.
      DeleteProjectCommand = new RelayCommand(p => OnDeleteProject(), p => CanDeleteProject());

      // Only these two message IDs reach `OnMediatorMessageReceived` here.
      MediatorRegister((int)DCSMessageID.ProjectSelection);
      MediatorRegister((int)DCSMessageID.LanguageChanged);
    }

    public RelayCommand DeleteProjectCommand { get; set; }

    public CultureInfo CurrentCulture { get; set; }
    public string DeleteTitle { get; set; }
    public string CreatedBy { get; set; }
    public string CreatedOn { get; set; }
    public string UpdatedOn { get; set; }
    public string CellID { get; set; }
    public string Comments { get; set; }

    /// <summary>
    /// Refreshes all label strings for the current culture and notifies each one, since their
    /// auto-properties raise nothing on their own.
    /// </summary>
    private void LoadStrings()
    {
      if (CurrentCulture == null) return;

      DeleteTitle = StringsHelper.LoadLocalizedString("DCS_Delete", CurrentCulture);
      CreatedBy = StringsHelper.LoadLocalizedString("DCS_CreatedBy", CurrentCulture);
      CreatedOn = StringsHelper.LoadLocalizedString("DCS_CreatedOn", CurrentCulture);
      UpdatedOn = StringsHelper.LoadLocalizedString("DCS_UpdatedOn", CurrentCulture);
      CellID = StringsHelper.LoadLocalizedString("DCS_CellID", CurrentCulture);
      Comments = StringsHelper.LoadLocalizedString("DCS_Comments", CurrentCulture);

      OnPropertyChanged("DeleteTitle");
      OnPropertyChanged("CreatedBy");
      OnPropertyChanged("CreatedOn");
      OnPropertyChanged("UpdatedOn");
      OnPropertyChanged("CellID");
      OnPropertyChanged("Comments");
    }

    /// <summary>
    /// A `ProjectSelection` message whose contents are not a `DcsProject` is ignored, so a message
    /// cannot clear the selection. Clearing happens only after a confirmed delete. A
    /// `LanguageChanged` message without a `CultureInfo` is ignored the same way.
    /// </summary>
    protected override void OnMediatorMessageReceived(MediatorMessage message)
    {
      if (message.MessageID == (int)DCSMessageID.ProjectSelection)
      {
        DcsProject project = message.MessageContents as DcsProject;
        if (project != null) 
          SelectedProject = project;
      }
      else if (message.MessageID == (int)DCSMessageID.LanguageChanged)
      {
        CultureInfo ci = message.MessageContents as CultureInfo;
        if (ci != null)
        {
          CurrentCulture = ci;
          LoadStrings();
        }
      }
    }

    private bool CanDeleteProject()
    {
      return (SelectedProject != null);
    }

    /// <summary>
    /// Shows a modal confirmation. The answer is handled in the `Closed` handler, not after
    /// `ShowDialog` returns.
    /// </summary>
    private void OnDeleteProject()
    {
      string text = string.Format("The Project '{0}' will be permanently deleted. Continue?", SelectedProject.ProjectName);
      DCSMessageBox dialog = new DCSMessageBox();
      DCSMessageBoxViewModel mbvm = (DCSMessageBoxViewModel)dialog.DataContext;
      if (mbvm != null)
      {
        mbvm.Caption = "Delete Confirmation";
        mbvm.Text = text;
      }

      dialog.Closed += DeleteConfirmationDialog_Closed;
      dialog.ShowDialog();

    }

    /// <summary>
    /// Unhooks itself so the dialog keeps no reference to this view model. Only a `DialogResult` of
    /// true goes on; false or null ends quietly.
    /// </summary>
    void DeleteConfirmationDialog_Closed(object sender, EventArgs e)
    {
      DCSMessageBox dialog = sender as DCSMessageBox;
      if (dialog == null) return;
      dialog.Closed -= DeleteConfirmationDialog_Closed;
      bool? result = dialog.DialogResult;
      if ((result == null) || (!result.HasValue) || (result.Value == false))
      { return; }

      // have an event raise and the ProjectPortal to perform the actual removal.
      this.PostMediatorMessage((int)DCSMessageID.ProjectDelete, SelectedProject);

      // release the project info from viewing.
      SelectedProject = null;
    }
  }

  /// <summary>
  /// Main portal screen: holds the project list, the selection, the current project and the
  /// commands that create, copy and open projects.
  /// </summary>
  public class ProjectPortalViewModel : ViewModelBase
  {
    private string _visualStateName;
    /// <summary>
    /// Raises the change notice only on a real change.
    /// </summary>
    public string VisualStateName
    {
      get { return _visualStateName; }
      set
      {
        if (_visualStateName != value)
        {
          _visualStateName = value;
          OnPropertyChanged("VisualStateName");
        }
      }
    }

    private ObservableCollection<ProjectViewModel> _vmlist = new ObservableCollection<ProjectViewModel>();

    /// <summary>
    /// Gets the list of available ProjectViewModel.
    /// The setter is provided to fill this programmatically.
    /// </summary>
    public ObservableCollection<ProjectViewModel> ViewModelList
    {
      get { return _vmlist; }
      set
      {
        _vmlist = value;
        OnPropertyChanged("ViewModelList");
      }
    }

    private ProjectViewModel _selected;
    /// <summary>
    /// Gets/sets the selected ProjectViewModel instance
    /// </summary>
    public ProjectViewModel Selected
    {
      get { return _selected; }
      set
      {
        _selected = value;
        if (_selected != null)
        {
          _selected.IsSelected = true;
        }
        OnPropertyChanged("Selected");
        SetSelectedProject((_selected != null) ? _selected.CurrentProject : null);
      }
    }

    /// <summary>
    /// Read again from `Utility` on every access; every save, load and delete path in this class is
    /// built from it.
    /// </summary>
    public string DcsFilePath
    {
      get 
      { 
        return Utility.GetDefaultDcsFilesPath();
      }
    }

    /// <summary>
    /// Shared UI manager used for all project file reads and writes and for setting the current
    /// project.
    /// </summary>
    readonly DCSUIManager _uiManager;

    public DcsProject CurrentProject { get; set; }

    /// <summary>
    /// Constructor
    /// </summary>
    public ProjectPortalViewModel()
         : base(DCSMediator.Instance)
    {
      VisualStateName = "ProjectViewState";

      _uiManager = DCSUIManager.Instance;

      ConfigItems = new AsCfgItemCollection();

      MediatorRegister((int)DCSMessageID.SyncProject);
      MediatorRegister((int)DCSMessageID.LayoutChanged);
      MediatorRegister((int)DCSMessageID.ProjectDelete);
      MediatorRegister((int)DCSMessageID.SaveProject);
      MediatorRegister((int)DCSMessageID.LanguageChanged);

      NewProjectCommand = new RelayCommand(p => OnNewProject());

      SaveAsCommand = new RelayCommand(p => OnSaveAs(), p => CanSaveAs());

      ViewDblClickCommand = new RelayCommand<string>(ViewDblClickCommandExecute);

      LoadProjectFiles();

      string langCode = Utility.GetLanguageCode();
      CurrentCulture = new CultureInfo(langCode);
      LoadStrings();
    }


    public bool IsProjectSelected
    {
      get { return Selected != null; }
    }

    /// <summary>
    /// True when the project dialog is opened for a new project and false for Save As.
    /// `ProjectDialog_Closed` chooses its branch from this flag, and `SyncProject` sets it too.
    /// </summary>
    public bool NewProject { get; set; }

    public AsCfgItemCollection ConfigItems { get; set; }

    public CultureInfo CurrentCulture { get; set; }
    public string NewTitle { get; set; }
    public string SaveAsTitle { get; set; }

    /// <summary>
    /// Refreshes only the New and Save As labels. The dialog labels are loaded fresh each time
    /// `ShowProjectDialog` runs.
    /// </summary>
    private void LoadStrings()
    {
      if (CurrentCulture == null) return;

      NewTitle = StringsHelper.LoadLocalizedString("DCS_New", CurrentCulture);
      SaveAsTitle = StringsHelper.LoadLocalizedString("DCS_SaveAs", CurrentCulture);

      OnPropertyChanged("NewTitle");
      OnPropertyChanged("SaveAsTitle");
    }

    /// <summary>
    /// Every save branch writes to `DcsFilePath` plus the project name plus ".xml". For example,
    /// project "Line1" goes to `&lt;folder&gt;\Line1.xml`.
    /// </summary>
    protected override void OnMediatorMessageReceived(MediatorMessage message)
    {
      if (message.MessageID == (int)DCSMessageID.SyncProject)
      {
        if (CurrentProject != null)
        {
          // A project without a `FilePath` gets the default folder. The write below uses
          // `DcsFilePath` whatever this value is.
          if (string.IsNullOrEmpty(CurrentProject.FilePath)) //if there isn't a FilePath, then let set a default.
          {
            CurrentProject.FilePath = DcsFilePath;
          }
          string fullPath = Path.Combine(DcsFilePath, CurrentProject.ProjectName + ".xml");

          _uiManager.WriteProjectToFile(CurrentProject, fullPath);

          // A name not yet in the list is added and selected. Setting `Selected` calls
          // `SetSelectedProject`, which returns early because the name matches `CurrentProject`,
          // so no messages are posted again.
          if (!FoundFromList(CurrentProject.ProjectName))
          {
            NewProject = true;
            var vm = new ProjectViewModel(CurrentProject);
            ViewModelList.Add(vm);
            Selected = vm;
          }
          else { 
            NewProject = false;
          }
        }
      }
      else if (message.MessageID == (int)DCSMessageID.LayoutChanged)
      {
        // Ignored unless the message carries a `DCSUILayout` and a project is current. The layout
        // replaces the project's layout and the file is rewritten at once.
        var layout = message.MessageContents as DCSUILayout;
        if (layout != null && CurrentProject != null) 
        {
          CurrentProject.Layout = layout;
          string fullPath = Path.Combine(DcsFilePath, CurrentProject.ProjectName + ".xml");
          _uiManager.WriteProjectToFile(CurrentProject, fullPath);
        }
      }
      else if (message.MessageID == (int)DCSMessageID.SaveProject)
      {
        // This branch expects a current project and a constructed `StateMachineCanvasViewModel`.
        // The canvas's configuration items are stored on the project before it is written.
        CurrentProject.ConfigurationItems = StateMachineCanvasViewModel.Instance().ConfigItems;
        string fullPath = Path.Combine(DcsFilePath, CurrentProject.ProjectName + ".xml");
        _uiManager.WriteProjectToFile(CurrentProject, fullPath);
      }
      else if (message.MessageID == (int)DCSMessageID.LanguageChanged)
      {
        CultureInfo ci = message.MessageContents as CultureInfo;
        if (ci != null)
        {
          CurrentCulture = ci;
          LoadStrings();
        }
      }
      else if (message.MessageID == (int)DCSMessageID.ProjectDelete)
      {
        var projToDel = message.MessageContents as DcsProject;
        if (projToDel != null)
        {
          DeleteProject(projToDel);
        }
      }
    }

    /// <summary>
    /// The file must exist and be deleted before the list changes. A missing file or a failed
    /// delete returns early, leaving the list item in place.
    /// </summary>
    void DeleteProject(DcsProject project)
    {
      if (project == null || string.IsNullOrEmpty(project.ProjectName)) { return; }

      string fullPath = Path.Combine(DcsFilePath, project.ProjectName + ".xml");

      if (!File.Exists(fullPath)) { return; }

      try { File.Delete(fullPath); }
      catch (Exception) { return; }

      // Matching is by project name, and only the first matching item is removed.
      var vm = ViewModelList.FirstOrDefault(p => p.CurrentProject.ProjectName == project.ProjectName);

      if (vm != null)
      {
        ViewModelList.Remove(vm);
      }
    }

    /// <summary>
    /// A project with the same name as the current one returns at once, so no messages are posted
    /// again. Null clears the current project here and in `DCSUIManager` but posts nothing.
    /// </summary>
    public void SetSelectedProject(DcsProject obj)
    {
        if (obj != null && CurrentProject != null) 
          if (obj.ProjectName == CurrentProject.ProjectName)
            return;


      CurrentProject = obj;
      DCSUIManager.Instance.SetCurrentProject(obj);

      if (obj == null)
      { return; }

      // `ProjectDetailsViewModel` picks up `ProjectSelection`. `UILayoutReady` carries the layout,
      // which may be null.
      this.PostMediatorMessage((int)DCSMessageID.ProjectSelection, obj);
      this.PostMediatorMessage((int)DCSMessageID.UILayoutReady, obj.Layout);
    }

    public RelayCommand NewProjectCommand { get; set; }

    public RelayCommand SaveAsCommand { get; set; }
    public RelayCommand<string> ViewDblClickCommand { get; set; }

    #region New Project Command

    private void OnNewProject()
    {
      NewProject = true;   //True with New Project; False with SaveAS
      ShowProjectDialog();
    }

    /// <summary>
    /// Gives the dialog the names already in the list and localized labels. When a project is
    /// current, its name is preselected in the dialog.
    /// </summary>
    private void ShowProjectDialog()
    {
      List<string> list = ViewModelList.Select(vmProject => vmProject.ProjectName).ToList();

      string title = StringsHelper.LoadLocalizedString("DCS_CreateProject", CurrentCulture);
      string nameCaption = StringsHelper.LoadLocalizedString("DCS_ProjectName", CurrentCulture);
      string CellId = StringsHelper.LoadLocalizedString("DCS_CellID", CurrentCulture);
      string Comments = StringsHelper.LoadLocalizedString("DCS_Comments", CurrentCulture);
      DCSProjectDialog dialog = new DCSProjectDialog(list);
      DCSProjectViewModel projectViewModel = (DCSProjectViewModel)dialog.DataContext;
      if (projectViewModel != null)
      {
        projectViewModel.Caption = title;
        projectViewModel.FieldKey1 = nameCaption;
        projectViewModel.FieldKey2 = CellId;
        projectViewModel.FieldKey3 = Comments;
        projectViewModel.NewProject = NewProject;
        if (CurrentProject != null)
          projectViewModel.SelectedProject = CurrentProject.ProjectName;
      }

      dialog.Closed += ProjectDialog_Closed;
      dialog.ShowDialog();

    }

    #endregion

    #region ~Project Dialog Popup

    /// <summary>
    /// One handler serves both New and Save As. It reads the dialog fields, rejects a name already
    /// in the list, then branches on `NewProject`.
    /// </summary>
    void ProjectDialog_Closed(object sender, EventArgs e)
    {
      DCSProjectDialog dialog = sender as DCSProjectDialog;
      if (dialog == null) return;
      dialog.Closed -= ProjectDialog_Closed;

      bool? result = dialog.DialogResult;
      if ((result == null) || (!result.HasValue) || (result.Value == false))
      { return; }

      string name = string.Empty;
      string cellId = string.Empty;
      string comments = string.Empty;
      bool notMigrate = false;
      string selectedProjectName = string.Empty;
      string pathToExtractSystemInfo = string.Empty;

      // get the field values from the dialog.
      DCSProjectViewModel projectViewModel = (DCSProjectViewModel)dialog.DataContext;
      if (projectViewModel != null)
      {
        name = projectViewModel.FieldValue1;
        cellId = projectViewModel.FieldValue2;
        comments = projectViewModel.FieldValue3;
        notMigrate = projectViewModel.NotMigrate;
        selectedProjectName = projectViewModel.SelectedProject;
        pathToExtractSystemInfo = projectViewModel.SystemExtractFilePath;
      }

      // On a duplicate name the warning dialog opens. Confirming it reopens the project dialog
      // with the same `NewProject` flag.
      if (FoundFromList(name))
      {
        ShowWarningMessage(name);
        return;
      }


      // Blank fields take the project name. For example, name "Press2" with an empty cell ID and
      // empty comments gives cell ID "Press2" and comments "Press2".
      if (string.IsNullOrEmpty(cellId))
      { cellId = name; }

      if (string.IsNullOrEmpty(comments))
      { comments = name; }

      if (NewProject)
      {
        CurrentProject = new DcsProject(name, cellId){FilePath = DcsFilePath, Comments = comments };
        CurrentProject.ConfigurationItems = new AsCfgItemCollection();
        // When notMigrate is false, the new project starts with the configuration items of the
        // project picked in the dialog. The items are added one by one into a fresh collection, so
        // the source collection is never swapped in.
        if (!notMigrate)
        {
          var vm = ViewModelList.FirstOrDefault(p => p.CurrentProject.ProjectName == selectedProjectName);

          if (vm != null && vm.CurrentProject != null && vm.CurrentProject.ConfigurationItems != null)
          {
            foreach (var item in vm.CurrentProject.ConfigurationItems)
            {
              CurrentProject.ConfigurationItems.Add(item);
            }
          }
        }
        // Creates a snapshot if none exists, then fills components, events and PLC data from the
        // extract path the dialog returned.
        if (CurrentProject.SystemSnapshot == null)
        {
          CurrentProject.SystemSnapshot = new ASSystemDataHelper.AsSystemSnapshot();
        }
        CurrentProject.SystemSnapshot.Components = ASSystemDataHelper.AsSystemDataHelper.GetActiveComponents(pathToExtractSystemInfo);
        CurrentProject.SystemSnapshot.Events = ASSystemDataHelper.AsSystemDataHelper.GetAllEvents(pathToExtractSystemInfo);
        CurrentProject.SystemSnapshot.PlcItems = ASSystemDataHelper.AsSystemDataHelper.GetPlcData(pathToExtractSystemInfo);

        string fullPath = Path.Combine(DcsFilePath, CurrentProject.ProjectName + ".xml");
        // The new item is added to the list only when the write succeeds. The steps after this
        // block run either way.
        if (_uiManager.WriteProjectToFile(CurrentProject, fullPath))
        {
          var vm = new ProjectViewModel(CurrentProject);
          ViewModelList.Add(vm);
          Selected = vm;
        }

        // Selecting the new item above returns early in `SetSelectedProject`, because
        // `CurrentProject` already has the same name. So the manager update and messages are sent
        // here directly, followed by a switch to the state machine design view.
        _uiManager.SetCurrentProject(CurrentProject);
        this.PostMediatorMessage((int)DCSMessageID.ProjectSelection, CurrentProject);
        this.PostMediatorMessage((int)DCSMessageID.NewLayout, CurrentProject.Layout);
        
        this.PostMediatorMessage((int)DCSMessageID.ViewStateChange, "StateMachineDesignViewState");
        return;
      }

      // Save As branch: copies the selected project's file under the new name. A null result means
      // the copy failed and an error is shown.
      DcsProject savedProject = SaveAsProject(name, cellId, comments);

      if (savedProject != null)
      {
        var vm = new ProjectViewModel(savedProject);
        ViewModelList.Add(vm);
        Selected = vm;
      }
      else
      {
        ShowErrorMessage(name);
      }
    }

    #endregion

    #region ~Warning Dialog Popup

    /// <summary>
    /// Exact, case-sensitive name comparison over every list item.
    /// </summary>
    private bool FoundFromList(string name)
    {
      return ViewModelList.Any(la => la.CurrentProject.ProjectName == name);
    }

    /// <summary>
    /// Warning box with `Visible` set to true. Its `Closed` handler reopens the project dialog only
    /// when the box returns true.
    /// </summary>
    private void ShowWarningMessage(string name)
    {
      string msgcaption = StringsHelper.LoadLocalizedString("DCS_Warning", CurrentCulture);
      string msg = string.Format(StringsHelper.LoadLocalizedString("DCS_Msg_NameInUse", CurrentCulture), name);

      DCSMessageBox dialog = new DCSMessageBox();
      DCSMessageBoxViewModel mbvm = (DCSMessageBoxViewModel)dialog.DataContext;
      if (mbvm != null)
      {
        mbvm.Caption = msgcaption;
        mbvm.Text = msg;
        mbvm.Visible = true;
      }

      dialog.Closed += WarningDialog_Closed;
      dialog.ShowDialog();
    }

    void WarningDialog_Closed(object sender, EventArgs e)
    {
      DCSMessageBox dialog = sender as DCSMessageBox;
      if (dialog == null) return;
      dialog.Closed -= WarningDialog_Closed;

      bool? result = dialog.DialogResult;
      if ((result == null) || (!result.HasValue) || (result.Value == false))
      { return; }

      ShowProjectDialog();
    }

    #endregion
   

    #region Save As Project Command

    /// <summary>
    /// Save As is enabled only while a project is current.
    /// </summary>
    private bool CanSaveAs()
    {
      return (CurrentProject != null);
    }

    private void OnSaveAs()
    {
      NewProject = false;
      ShowProjectDialog();
    }

    #endregion

    #region Test2

    /// <summary>
    /// Does nothing without a current project. Otherwise it posts a switch to the state machine
    /// design view, then sends the current project as the app's selected project.
    /// </summary>
    private void ViewDblClickCommandExecute(string i_Uri)
    {
      if (CurrentProject == null)
      { return; }

      this.PostMediatorMessage((int)DCSMessageID.ViewStateChange, "StateMachineDesignViewState");
      this.PostMediatorMessage((int)DCSMessageID.SetAppInformationSelectedProject, CurrentProject);
    }

    #endregion

    #region Error Dialog Popup

    /// <summary>
    /// Returns null if nothing is selected or the name is empty. It also returns null when the
    /// source file cannot be read or the new file cannot be written.
    /// </summary>
    private DcsProject SaveAsProject(string name, string cellId, string comment)
    {
      if ((Selected == null) ||
        (Selected.CurrentProject == null) ||
        (string.IsNullOrEmpty(name)))
      {
        return null;
      }

      // Points the selected project at the default folder before both paths are built, so source
      // and destination share that folder. For example, selected "A" and name "B" read
      // `<folder>\A.xml` and write `<folder>\B.xml`.
      Selected.CurrentProject.FilePath = DcsFilePath;

      // The source file being copied. The new file name below is the destination.
      string srcFileName = (Selected.CurrentProject.FilePath + "\\" + 
        Selected.CurrentProject.ProjectName + ".xml");

      string newFileName = (Selected.CurrentProject.FilePath + "\\" + name + ".xml");

      // Copies what is saved on disk, not the project held in memory.
      DcsProject project = _uiManager.ReadProjectFile(srcFileName);

      if (project != null)
      {
        // Every name field takes the new name, and the creator and timestamps are reset, so the
        // copy reads as a new project.
        project.ProjectName = name;
        project.CellId = cellId;
        project.Comments = comment;
        project.StateMachineName = name;
        project.LayoutName = name;
        project.CreatedBy = Environment.UserName;
        project.CreatedOn = DateTime.Now;
        project.UpdatedOn = DateTime.Now;

        if (project.StateMachine != null)
        {
          project.StateMachine.Name = name;
          project.StateMachine.CellID = cellId;
          project.StateMachine.Description = comment;
        }
        // Layout tabs are renamed too, so each tab's layout name matches the new layout name.
        if (project.Layout != null)
        {
          project.Layout.Name = name;
          project.Layout.Comments = comment;
          project.Layout.CreatedBy = Environment.UserName;
          project.Layout.CreatedOn = DateTime.Now;
          project.Layout.UpdatedOn = DateTime.Now;
          foreach (var item in project.Layout.Tabs)
          {
            if (item != null)
            {
              item.LayoutName = name;
            }
          }
        }

        if (_uiManager.WriteProjectToFile(project, newFileName))
        {
          return project;
        }
      }

      return null;
    }

    /// <summary>
    /// Error box for a failed Save As, with `Visible` set to false, unlike the warning box.
    /// </summary>
    private void ShowErrorMessage(string name)
    {
      string msgcaption = StringsHelper.LoadLocalizedString("DCS_Error", CurrentCulture);
      string msg = string.Format(StringsHelper.LoadLocalizedString("DCS_ProjectSaveFail", CurrentCulture), name);

      DCSMessageBox dialog = new DCSMessageBox();
      DCSMessageBoxViewModel mbvm = (DCSMessageBoxViewModel)dialog.DataContext;
      if (mbvm != null)
      {
        mbvm.Caption = msgcaption;
        mbvm.Text = msg;
        mbvm.Visible = false;
      }

      dialog.Closed += ErrorDialog_Closed;
      dialog.ShowDialog();
    }

    /// <summary>
    /// Only unhooks itself; the error box leads to no further action.
    /// </summary>
    void ErrorDialog_Closed(object sender, EventArgs e)
    {
      DCSMessageBox dialog = sender as DCSMessageBox;
      if (dialog == null) return;
      dialog.Closed -= ErrorDialog_Closed;
    }

    #endregion


    /// <summary>
    /// Reads every ".xml" file at the top level of the default folder and skips any that
    /// `ReadProjectFile` returns as null. The list is cleared and refilled only after all files are
    /// read, so it is replaced in a single pass.
    /// </summary>
    private void LoadProjectFiles()
    {
      if (string.IsNullOrEmpty(DcsFilePath))
        { return; }

      var projects = new List<DcsProject>();
      var info = new DirectoryInfo(DcsFilePath);
      foreach (var file in info.GetFiles("*.xml"))
      {
        DcsProject proj = _uiManager.ReadProjectFile(file.FullName);
        if (proj != null)
        {
          projects.Add(proj);
        }
      }

      ViewModelList.Clear();
      foreach (var proj in projects)
      {
        var vm = new ProjectViewModel(proj);
        ViewModelList.Add(vm);
      }
    }
  }
}
