/*
 * Finds the sample solution relative to the test build output and builds its source model once, on
 * demand, so tests can query it by project, namespace and type name. A module initializer
 * registers MSBuild before other code in the test assembly runs. To build the model, the
 * solution's projects are listed, and each one is loaded and given its first pass. The second pass
 * then runs over every project in the list. Test parallelization is off for the assembly, so the
 * Console.Error redirect in the project tests cannot overlap other tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Build.Locator;
using SourceModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SourceModel.Tests
{
    /// <summary>
    /// Paths of the sample solution, and its model built once as the example builds it.
    /// </summary>
    internal static class Samples
    {
        [ModuleInitializer]
        internal static void RegisterMsBuild()
        {
            MSBuildLocator.RegisterDefaults();
        }

        /// <summary>
        /// From an output folder such as tests/SourceModel.Tests/bin/Debug/&lt;framework&gt;/, four
        /// parent steps reach tests, so this resolves to tests/samples.
        /// </summary>
        internal static readonly string Folder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "samples"));
        internal static readonly string Solution = Path.Combine(Folder, "Samples.sln");
        internal static readonly string CoreProject = Path.Combine(Folder, "Shop.Core", "Shop.Core.csproj");
        internal static readonly string AppProject = Path.Combine(Folder, "Shop.App", "Shop.App.csproj");

        /// <summary>
        /// The first caller builds the model. If an assertion fails inside the factory, Lazy caches
        /// that exception and rethrows it to every later caller.
        /// </summary>
        private static readonly Lazy<SM_ProjectList> _model = new Lazy<SM_ProjectList>(() =>
        {
            SM_ProjectList projectList = new SM_ProjectList();
            foreach (string path in projectList.GetProjectListFromRoslynAst(Solution))
            {
                SM_Project project = projectList.CreateProject(path);
                Assert.True(project.LoadProject());
                Assert.True(project.GenerateSourceModel());
            }
            foreach (SM_Project project in projectList.GetAllProjectList())
            {
                project.GenerateSourceModelSecondPass();
            }
            return projectList;
        });

        internal static SM_Project Project(string name)
        {
            return _model.Value.GetAllProjectList().Single(x => x.Name == name);
        }

        internal static List<SM_Namespace> Namespaces()
        {
            return _model.Value.GetAllProjectList().SelectMany(x => x.GetAllNamespaces()).ToList();
        }

        internal static SM_Namespace Namespace(string name)
        {
            // Single throws when no namespace, or more than one across all projects, has this
            // name.
            return Namespaces().Single(x => x.GetName() == name);
        }

        internal static SM_Type Type(string namespaceName, string name)
        {
            return Namespace(namespaceName).GetAllTypes().Single(x => x.GetName() == name);
        }

        internal static List<string> Names(IEnumerable<SM_SourceCodeArtifact> artifacts)
        {
            return artifacts.Select(x => x.GetName()).ToList();
        }

        /// <summary>
        /// Writes a project file into a new temporary folder.
        /// </summary>
        internal static string TempProject(string content)
        {
            // A random folder name gives each call its own directory, and nothing deletes it
            // afterwards.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "Temp.csproj");
            File.WriteAllText(path, content);
            return path;
        }
    }
}
