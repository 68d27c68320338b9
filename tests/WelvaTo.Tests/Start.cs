using System;
using System.IO;
using WAIASDCSUIManager;
using WelvaTo.Utilities;

namespace WelvaTo.Tests
{
    /// <summary>
    /// The view models as the program's start creates them, on a project folder of the test's
    /// own. Those of earlier tests are collected first, so that they no longer hear the mediator.
    /// </summary>
    internal static class Start
    {
        public static MainViewModels New(out string projectFolder)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            projectFolder = Path.Combine(Path.GetTempPath(), "WelvaTo.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(projectFolder);
            Utility.SetDefaultDcsFilesPath(projectFolder);
            Utility.SetLanguageCode("en");
            DCSUIManager.Instance.SetCurrentProject(null);
            return new MainViewModels();
        }
    }
}
