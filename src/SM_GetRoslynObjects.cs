/*
 * Loads solutions, projects and compilations through an MSBuild workspace, blocking on each
 * asynchronous call, and writes load failures to the logger. Loading a solution returns null on
 * failure, whereas loading a project logs and rethrows. On top of that it lists the projects that
 * a set of selected projects depends on. The solution is either given by path or found by
 * searching the folders above a project file.
 */
using Wellarex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.MSBuild;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace SourceModel
{
    public class SM_GetRoslynObjects
    {
        private const bool IS_DIAGNOS_ON = true;

        /// <summary>
        /// Each call creates a new workspace. Because .Result wraps faults of the task in an
        /// AggregateException, the first handler sees only a loader failure thrown outside the
        /// task. The rest reach the general handler, which adds the inner message and the list of
        /// loaded assemblies. Callers must handle null.
        /// </summary>
        public Solution GetRoslynSolution(string solutionPath)
        {
            try
            {
                MSBuildWorkspace workspace = MSBuildWorkspace.Create();
                return workspace.OpenSolutionAsync(solutionPath).Result;
            }
            catch (ReflectionTypeLoadException exc)
            {
                Logger.getInstance().log(exc.Message + " Loader errors: " + GetFlatString(exc.LoaderExceptions) + " StackTrace: " + exc.StackTrace, LogMsgType.ERROR);
                return null;
            }
            catch (Exception exc)
            {
                string innerMsg = exc.InnerException != null ? exc.InnerException.Message : "";
                string loadingErrors = "Loaded DLLs: " + getLoadedDllInfo();
                Logger.getInstance().log(exc.Message + " InnerMsg: " + innerMsg + "StackTrace: " + exc.StackTrace + loadingErrors, LogMsgType.ERROR);
                return null;
            }
        }

        /// <summary>
        /// Lists every assembly loaded in the current domain as full name and location, one per
        /// line; an assembly whose Location throws is left out.
        /// </summary>
        private string getLoadedDllInfo()
        {
            string message = "";
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    message += asm.FullName + " (" + asm.Location + ")\n";
                }
                catch (Exception)
                {
                    // Ignore.
                }
            }
            return message;
        }

        /// <summary>
        /// Same loading and logging as GetRoslynSolution, but the exception is rethrown with its
        /// stack kept.
        /// </summary>
        public Project GetRoslynProject(string prjFilePath)
        {
            try
            {
                MSBuildWorkspace workspace = MSBuildWorkspace.Create();
                return workspace.OpenProjectAsync(prjFilePath).Result;
            }
            catch (ReflectionTypeLoadException exc)
            {
                Logger.getInstance().log(exc.Message + " Loader errors: " + GetFlatString(exc.LoaderExceptions) + " StackTrace: " + exc.StackTrace, LogMsgType.ERROR);
                throw; //fail fast
            }
            catch (Exception exc)
            {
                string innerMsg = exc.InnerException != null ? exc.InnerException.Message : "";
                string loadingErrors = "Loaded DLLs: " + getLoadedDllInfo();
                Logger.getInstance().log(exc.Message + " InnerMsg: " + innerMsg + "StackTrace: " + exc.StackTrace + loadingErrors, LogMsgType.ERROR);
                throw; //fail fast
            }
        }

        /// <summary>
        /// Joins the loader messages with commas, e.g. messages m1 and m2 give "m1, m2"; an empty
        /// array gives an empty string.
        /// </summary>
        private String GetFlatString(Exception[] loaderExceptions)
        {
            string flatString = "";
            foreach (Exception e in loaderExceptions)
            {
                if (string.IsNullOrEmpty(flatString))
                    flatString = e.Message;
                else
                    flatString += ", " + e.Message;
            }

            return flatString;
        }

        /// <summary>
        /// Blocks until Roslyn builds the project's compilation.
        /// </summary>
        public Compilation GetCompiledCode(Project prj)
        {
            return prj.GetCompilationAsync().Result;
        }

        /// <summary>
        /// Returns distinct paths of projects that the selected ones depend on and that are not
        /// selected themselves; if the solution fails to load, the result is empty.
        /// </summary>
        public IEnumerable<string> GetReferencedProjects(string solutionName, List<SM_Project> dtoProjectList)
        {
            var prjPaths = new List<string>();
            Solution roslynSln = GetRoslynSolution(solutionName);
            if (roslynSln != null)
            {
                foreach (var prjPath in GetDependentProjects(dtoProjectList, roslynSln))
                {
                    if (!prjPaths.Contains(prjPath))
                        prjPaths.Add(prjPath);
                }
            }

            return prjPaths;
        }

        /// <summary>
        /// Each selected project reports its dependent paths within the solution. A path is kept
        /// once, and only when no selected project has exactly that path.
        /// </summary>
        private List<string> GetDependentProjects(List<SM_Project> projects, Solution solution)
        {
            var prjPaths = new List<string>();
            foreach (var project in projects)
            {
                var dependentPrjPaths = project.GetDependentProjectList(solution);
                foreach (var prjPath in dependentPrjPaths)
                {
                    if (!IsProjectAlreadySelected(projects, prjPath) && !prjPaths.Contains(prjPath))
                        prjPaths.Add(prjPath);
                }
            }

            return prjPaths;
        }

        /// <summary>
        /// Paths are compared with string Equals, so differing case or separators count as
        /// different projects.
        /// </summary>
        private bool IsProjectAlreadySelected(List<SM_Project> projectList, string prjPath)
        {
            foreach (SM_Project project in projectList)
            {
                if (project.GetProjectPath().Equals(prjPath))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Works like GetReferencedProjects, except the solution is located from the project file
        /// instead of given by path.
        /// </summary>
        public IEnumerable<string> GetReferencedProjectsWithProjectName(string project, List<SM_Project> projectList)
        {
            var referencedPrjPaths = new List<string>();
            Solution roslynSln = GetSolution(project);
            if (roslynSln != null)
            {
                foreach (var prjPath in GetDependentProjects(roslynSln, projectList))
                {
                    if (!referencedPrjPaths.Contains(prjPath))
                        referencedPrjPaths.Add(prjPath);
                }
            }

            return referencedPrjPaths;
        }

        /// <summary>
        /// Same filtering as the other overload; only the parameter order tells the two apart.
        /// </summary>
        private List<string> GetDependentProjects(Solution solution, List<SM_Project> projectList)
        {
            var prjPaths = new List<string>();
            foreach (var project in projectList)
            {
                var depPrjPaths = project.GetDependentProjectList(solution);
                foreach (var prjPath in depPrjPaths)
                {
                    if (!IsProjectAlreadySelected(projectList, prjPath) && !prjPaths.Contains(prjPath))
                        prjPaths.Add(prjPath);
                }
            }

            return prjPaths;
        }

        /// <summary>
        /// Starting at the project's folder it checks at most three levels; e.g. for a project in
        /// r/x/y/z it looks in z, y and x. The first solution listing the project ends the search.
        /// </summary>
        private Solution GetSolution(string aProjectPath)
        {
            Logger.getInstance().log("Trying to find corresponding solution file ...");
            string currentFolderPath = Directory.GetParent(aProjectPath).FullName;
            int MAX_FOLDER_LEVEL = 3;
            int FolderCount = 0;
            while (FolderCount < MAX_FOLDER_LEVEL)
            {
                try
                {
                    List<string> allSlns = GetAllSolutionPaths(currentFolderPath);
                    if (allSlns.Count > 0)
                    {
                        Solution roslynSln = FindCorrectSolution(allSlns, aProjectPath);
                        if (roslynSln != null)
                        {
                            Logger.getInstance().log("Found solution file : " + roslynSln.FilePath);
                            return roslynSln;
                        }
                    }
                    // At a root GetParent returns null, so .FullName throws. Like any error here,
                    // this is logged and the whole search ends with null.
                    currentFolderPath = Directory.GetParent(currentFolderPath).FullName;
                    FolderCount++;
                }
                catch (Exception exc)
                {
                    Logger.getInstance().log("Exception occurred while finding corresponding solution file. " + exc.Message, LogMsgType.ERROR, "", TelemetrySource.ProjectLoader);
                    return null;
                }
            }
            Logger.getInstance().log("Could not find solution file.");
            return null;
        }

        /// <summary>
        /// The first solution whose project list from ProjectUtils.getProjects contains the exact
        /// path is loaded and returned as is, null included, without trying the remaining files.
        /// </summary>
        private Solution FindCorrectSolution(List<string> allSlnPaths, string aProjectPath)
        {
            foreach (string aSlnPath in allSlnPaths)
            {
                Logger.getInstance().log("Checking " + aSlnPath);
                if (ProjectUtils.getProjects(aSlnPath).Contains(aProjectPath))
                    return GetRoslynSolution(aSlnPath);
            }
            return null;
        }

        /// <summary>
        /// Only the folder itself is searched, not subfolders; a missing folder gives an empty
        /// list.
        /// </summary>
        private List<string> GetAllSolutionPaths(string folder)
        {
            List<string> files = new List<string>();
            if (!Directory.Exists(folder))
            {
                return files;
            }

            foreach (string file in Directory.GetFiles(folder, "*.sln"))
            {
                files.Add(file);
            }
            return files;
        }
    }
}
