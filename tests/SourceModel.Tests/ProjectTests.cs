/*
 * Exercises the SourceModel project list and project objects against the sample solution in
 * tests/samples. The tests check four things: the solution lists the Core project and then the App
 * project, the App project loads with one reference to Core, a malformed project file fails with
 * an invalid-project error, and App is found as the project that references Core in three separate
 * ways.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SourceModel;
using Xunit;

namespace SourceModel.Tests
{
    public class ProjectTests
    {
        [Fact]
        public void ListsTheProjectsOfASolution()
        {
            SM_ProjectList projectList = new SM_ProjectList();
            Assert.Equal(new[] { Samples.CoreProject, Samples.AppProject }, projectList.GetProjectListFromRoslynAst(Samples.Solution));

            // Console.SetError is process-wide, so stderr is captured only around the call on
            // Missing.sln and is restored in finally even if the assertion throws. The check on
            // the captured text runs after restoring, so a failure there is reported normally.
            TextWriter stderr = Console.Error;
            StringWriter captured = new StringWriter();
            Console.SetError(captured);
            try
            {
                Assert.Empty(projectList.GetProjectListFromRoslynAst(Path.Combine(Samples.Folder, "Missing.sln")));
            }
            finally
            {
                Console.SetError(stderr);
            }
            Assert.StartsWith("ERROR", captured.ToString());
        }

        [Fact]
        public void LoadsAProjectWithItsReferences()
        {
            SM_ProjectList projectList = new SM_ProjectList();
            SM_Project project = projectList.CreateProject(Samples.AppProject);
            Assert.True(project.LoadProject());
            Assert.Equal("Shop.App", project.Name);
            Assert.Equal(new List<string> { Samples.CoreProject }, project.GetReferencedProjectList());
        }

        [Fact]
        public void MalformedProjectFailsToLoad()
        {
            // The content opens PropertyGroup and Project without closing them, so it is not
            // well-formed XML.
            SM_Project project = new SM_ProjectList().CreateProject(Samples.TempProject("<Project><PropertyGroup>"));
            Assert.False(project.LoadProject());
            Assert.Equal(ExceptionTypes.ExInvalidProject, project.GetExceptionType());
            Assert.False(string.IsNullOrEmpty(project.GetErrorMessage()));
        }

        [Fact]
        public void FindsTheProjectsThatReferenceAProject()
        {
            SM_Project core = new SM_ProjectList().CreateProject(Samples.CoreProject);
            Assert.True(core.LoadProject());
            SM_GetRoslynObjects roslynObjects = new SM_GetRoslynObjects();
            List<SM_Project> selected = new List<SM_Project> { core };

            Assert.Equal(new[] { Samples.AppProject }, core.GetDependentProjectList(roslynObjects.GetRoslynSolution(Samples.Solution)));
            Assert.Equal(new[] { Samples.AppProject }, roslynObjects.GetReferencedProjects(Samples.Solution, selected));
            Assert.Equal(new[] { Samples.AppProject }, roslynObjects.GetReferencedProjectsWithProjectName(Samples.CoreProject, selected));
        }
    }
}
