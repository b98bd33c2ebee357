/*
 * Runs the source model over one solution or one project named on the command line and prints its
 * metrics. Each project is loaded and given its first pass, and one that fails to load is reported
 * and removed. The second pass starts only once every first pass is done. All namespaces of all
 * projects then get consecutive matrix indices. Each namespace fills its matrix row just before
 * its lines, instability, LCC, fan-out and types are printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Build.Locator;
using SourceModel;
using SourceModel.DSM;

namespace Example
{
    /// <summary>
    /// Builds the source model of a solution (.sln) or a project (.csproj) and prints its metrics.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // MSBuild must be located before the first SourceModel call.
            MSBuildLocator.RegisterDefaults();
            // The first argument is the path; any further arguments are ignored.
            Run(args[0]);
        }

        private static void Run(string path)
        {
            SM_ProjectList projectList = new SM_ProjectList();
            // The check is case-sensitive, so any path that does not end in exactly ".sln" is
            // treated as the only project.
            List<string> projectPaths = path.EndsWith(".sln") ? projectList.GetProjectListFromRoslynAst(path) : new List<string> { path };
            foreach (string projectPath in projectPaths)
            {
                SM_Project project = projectList.CreateProject(projectPath);
                if (!project.LoadProject())
                {
                    Console.WriteLine("Could not load " + projectPath + ": " + project.GetExceptionType() + " " + project.GetErrorMessage());
                    // A project that failed to load is dropped from projectList instead of being
                    // given a source model.
                    projectList.RemoveProject(project);
                    continue;
                }
                project.GenerateSourceModel();
            }
            // This loop runs after all first passes because model types are looked up across every
            // project, so a type used from another project resolves only once that project has its
            // model.
            foreach (SM_Project project in projectList.GetAllProjectList())
            {
                project.GenerateSourceModelSecondPass();
            }

            List<SM_Namespace> namespaces = projectList.GetAllProjectList().SelectMany(x => x.GetAllNamespaces()).ToList();
            // Indices run across projects, so with namespaces A, B and C a cell of A that points
            // to C gets RefIndex 2. Every index must be set before any PopulateDsmArray call.
            for (int i = 0; i < namespaces.Count; i++)
            {
                namespaces[i].SetDsMindex(i);
            }
            foreach (SM_Project project in projectList.GetAllProjectList())
            {
                Console.WriteLine("Project " + project.Name + ": " + project.GetFileLoc() + " lines");
                foreach (SM_Namespace nameSpace in project.GetAllNamespaces())
                {
                    nameSpace.PopulateDsmArray();
                    Console.WriteLine("  Namespace " + nameSpace.GetName() + ": LOC " + nameSpace.GetTotalLoc() + ", instability " + nameSpace.GetInstabilityMetric() + ", LCC " + nameSpace.GetLcc() + " " + nameSpace.GetDisconnectedSubGraphComponents());
                    foreach (SM_RefCountNs fanOut in nameSpace.GetfanOutWithRefCountList())
                    {
                        Console.WriteLine("    uses " + fanOut.RefferedNs.GetName() + " (" + fanOut.RefCount + ")");
                    }
                    foreach (SM_Type type in nameSpace.GetAllTypes())
                    {
                        Console.WriteLine("    Type " + type.GetName() + ": LOC " + type.GetLoc() + ", LCOM " + type.GetLcom() + ", associated: " + string.Join(", ", type.GetAssociatedTypeList().Select(x => x.GetName())));
                    }
                }
            }
        }
    }
}
