using System;
using System.IO;
using WAIASDCSUIManager;
using WelvaTo.Utilities;
using Xunit;

// The mediator, the UI manager's current project and the canvas are process-wide: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
            Collect();
            projectFolder = Path.Combine(Path.GetTempPath(), "WelvaTo.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(projectFolder);
            Utility.SetDefaultDcsFilesPath(projectFolder);
            Utility.SetLanguageCode("en");
            DCSUIManager.Instance.SetCurrentProject(null);
            MainViewModels start = new MainViewModels();
            // The single instances that the view models keep of themselves now point at the new ones.
            Collect();
            return start;
        }

        private static void Collect()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
