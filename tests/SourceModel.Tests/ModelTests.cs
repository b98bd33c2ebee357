/*
 * Builds the sample projects into a model and checks its structure: namespaces, types, fields and
 * methods in the asserted order, and a partial class merged into one type. It also checks a
 * method's calls and field accesses, associations and dependents across namespaces and projects,
 * direct supertypes and line counts. A project without types must give no model, and progress and
 * cancellation must go through a BackgroundWorker.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using SourceModel;
using Xunit;

namespace SourceModel.Tests
{
    public class ModelTests
    {
        [Fact]
        public void BuildsNamespacesTypesFieldsAndMethods()
        {
            Assert.Equal(new[] { "Shop.Core", "Shop.Core.Pricing", "Shop.Graph", "Shop.Util" }, Samples.Names(Samples.Project("Shop.Core").GetAllNamespaces()));
            Assert.Equal(new[] { "OrderService", "Report" }, Samples.Names(Samples.Namespace("Shop.App").GetAllTypes()));

            // The partial class is one type holding the members of both files.
            SM_Type order = Samples.Type("Shop.Core", "Order");
            Assert.Equal(new[] { "_customer", "_lines", "_total" }, Samples.Names(order.GetFieldList()));
            // These are the members of both partial declarations in declaration order; the indexes
            // used below rely on this order.
            Assert.Equal(new[] { "AddLine", "Total", "Recalculate" }, Samples.Names(order.GetMethodList()));
            // The type name carries its type parameter list.
            Assert.Equal(new[] { "Add" }, Samples.Names(Samples.Type("Shop.Core", "Repo<T>").GetMethodList()));

            SM_Method total = order.GetMethodList()[1];
            Assert.Equal(new[] { "discount" }, Samples.Names(total.GetParameterList()));
            // Total calls Recalculate and reads _total, as FindAccessedMembers found them.
            Assert.Equal(new[] { order.GetMethodList()[2] }, total.GetCalledMethodList());
            Assert.Equal(new[] { order.GetFieldList()[2] }, total.GetAccessedFields());
        }

        [Fact]
        public void ProjectWithoutTypesGivesNoModel()
        {
            SM_Project project = new SM_ProjectList().CreateProject(Samples.TempProject("<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net10.0</TargetFramework></PropertyGroup></Project>"));
            Assert.True(project.LoadProject());
            // Loading succeeds, but with no types there is nothing to build and the method returns
            // false.
            Assert.False(project.GenerateSourceModel());
        }

        [Fact]
        public void ReportsProgressAndStopsWhenCancelled()
        {
            SM_Project project = new SM_ProjectList().CreateProject(Samples.CoreProject);
            Assert.True(project.LoadProject());
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            List<int> progress = new List<int>();
            worker.ProgressChanged += (sender, e) => progress.Add(e.ProgressPercentage);
            project.SetBackgroundWorker(worker);
            Assert.True(project.GenerateSourceModel());
            // The final progress report is 100 once the model is complete.
            Assert.Equal(100, progress.Last());

            SM_Project cancelled = new SM_ProjectList().CreateProject(Samples.CoreProject);
            Assert.True(cancelled.LoadProject());
            // CancelAsync only sets CancellationPending, which is allowed because
            // WorkerSupportsCancellation is true. The flag is already set when the worker is
            // handed to the second project, so GenerateSourceModel returns false.
            worker.CancelAsync();
            cancelled.SetBackgroundWorker(worker);
            Assert.False(cancelled.GenerateSourceModel());
        }

        [Fact]
        public void AssociatesTypesAcrossNamespacesAndProjects()
        {
            SM_Type order = Samples.Type("Shop.Core", "Order");
            SM_Type customer = Samples.Type("Shop.Core", "Customer");
            SM_Type service = Samples.Type("Shop.App", "OrderService");

            // A field, a parameter and a local, from the other project.
            Assert.Equal(new[] { Samples.Type("Shop.Core", "Repo<T>"), customer, order }, service.GetAssociatedTypeList());
            // A List<OrderLine> field and a parameter from another namespace.
            Assert.Equal(new[] { customer, Samples.Type("Shop.Core", "OrderLine"), Samples.Type("Shop.Core.Pricing", "Discount") }, order.GetAssociatedTypeList());
            Assert.Empty(Samples.Type("Shop.Core.Pricing", "Discount").GetAssociatedTypeList());
            // Dependents are the reverse of the association lists and are filled in by
            // CreateRemainingInfo.
            Assert.Equal(new[] { order, service }, customer.GetDependentTypeList());

            Assert.Equal(new[] { Samples.Type("Shop.Core", "Entity") }, order.GetSuperTypesList());
            // Only direct base types are listed, so IEntity is in Entity's list but not in
            // Order's.
            Assert.Equal(new[] { Samples.Type("Shop.Core", "IEntity") }, Samples.Type("Shop.Core", "Entity").GetSuperTypesList());
        }

        [Fact]
        public void CountsLines()
        {
            // Each partial declaration counts its lines from first to last inclusive, and the two
            // counts are summed.
            Assert.Equal(10 + 19, Samples.Type("Shop.Core", "Order").GetLoc());
            Assert.Equal(4 + 3 + 3, Samples.Namespace("Shop.Util").GetTotalLoc());
            // Both types of Shop.App lie in one file, which is counted once.
            Assert.Equal(File.ReadAllLines(Path.Combine(Samples.Folder, "Shop.App", "OrderService.cs")).Length, Samples.Project("Shop.App").GetFileLoc());
        }
    }
}
