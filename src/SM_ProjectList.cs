/*
 * Keeps the SM_Project objects of one analysis, each created with a back-reference to this list,
 * and lists a solution's project file paths through Roslyn.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Wellarex.Utils;

namespace SourceModel
{
    public class SM_ProjectList
    {
        private List<SM_Project> _allProjects = new List<SM_Project>();

        public SM_ProjectList()
        {
            IsDenseStructureComputed = false;
        }

        /// <summary>
        /// The project is only constructed and registered here; the caller must still call
        /// LoadProject on it.
        /// </summary>
        public SM_Project CreateProject(string projectName)
        {
            SM_Project sM_Project = new SM_Project(projectName, this);
            _allProjects.Add(sM_Project);
            return sM_Project;
        }

        public void RemoveProject(SM_Project project)
        {
            _allProjects.Remove(project);
        }
        public List<SM_Project> GetAllProjectList()
        {
            return this._allProjects;
        }

        public bool IsDenseStructureComputed { get; set; }

        /// <summary>
        /// Returns the file path of every project in the solution, or an empty list when the
        /// solution or its project collection is null; it creates no SM_Project objects.
        /// </summary>
        public List<string> GetProjectListFromRoslynAst(string solutionName)
        {
            SM_GetRoslynObjects RoslynObjs = new SM_GetRoslynObjects();

            Solution solution = RoslynObjs.GetRoslynSolution(solutionName);

            List<string> projList = new List<string>();

            if (solution != null && solution.Projects != null)
            {
                foreach (var project in solution.Projects)
                {
                    projList.Add(project.FilePath);
                }
            }

            return projList;
        }
    }
}
