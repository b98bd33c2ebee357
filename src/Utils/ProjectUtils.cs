using System.Collections.Generic;
using System.IO;
using Microsoft.Build.Construction;

namespace Wellarex.Utils
{
    public class ProjectUtils
    {
        /// <summary>
        /// Returns the full paths of the project files that the solution lists; solution folders
        /// are left out.
        /// </summary>
        public static List<string> getProjects(string solutionPath)
        {
            List<string> projects = new List<string>();
            SolutionFile solution = SolutionFile.Parse(Path.GetFullPath(solutionPath));
            foreach (ProjectInSolution project in solution.ProjectsInOrder)
            {
                if (project.ProjectType != SolutionProjectType.SolutionFolder)
                {
                    projects.Add(Path.GetFullPath(project.AbsolutePath));
                }
            }
            return projects;
        }
    }
}
