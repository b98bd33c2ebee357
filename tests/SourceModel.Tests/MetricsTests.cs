/*
 * Checks namespace instability and cohesion, class LCOM, and dependency-matrix cells for
 * namespaces and projects against the sample model that Samples supplies.
 */
using System.Collections.Generic;
using System.Linq;
using SourceModel;
using SourceModel.DSM;
using Xunit;

namespace SourceModel.Tests
{
    public class MetricsTests
    {
        [Fact]
        public void NamespaceInstability()
        {
            SM_Namespace core = Samples.Namespace("Shop.Core");
            // One incoming and one outgoing type give 1 / (1 + 1) = 0.5.
            Assert.Equal(0.5, core.GetInstabilityMetric());
            Assert.Equal(new[] { Samples.Type("Shop.App", "OrderService") }, core.getCa_incomingDependencies());
            Assert.Equal(new[] { Samples.Type("Shop.Core.Pricing", "Discount") }, core.getCe_outgoingDependencies());
            Assert.Equal(new[] { Samples.Namespace("Shop.Core.Pricing") }, core.GetAssociatedNamespaces());
            Assert.Equal(new[] { Samples.Type("Shop.Core", "Order") }, core.GetTypeListReferringOtherNs());

            Assert.Equal(0, Samples.Namespace("Shop.Util").GetInstabilityMetric());
        }

        [Fact]
        public void NamespaceCohesion()
        {
            SM_Namespace util = Samples.Namespace("Shop.Util");
            Assert.Equal(0.67f, util.GetLcc());
            // The exact text is asserted: each component in brackets, components joined by ", "
            // and a closing period.
            Assert.Equal("[Tree, Node], [Clock].", util.GetDisconnectedSubGraphComponents());
            // Clock, alone in its component, is the only type returned at threshold 0.5.
            Assert.Equal(new[] { Samples.Type("Shop.Util", "Clock") }, util.getResponsibleClasses_FC_LCC(0.5f));

            Assert.Equal(0, Samples.Namespace("Shop.Core.Pricing").GetLcc());
            // Route and Label join only through Weight, whose group is merged in after Label's was passed.
            Assert.Equal(0, Samples.Namespace("Shop.Graph").GetLcc());
        }

        [Fact]
        public void ClassCohesion()
        {
            Assert.Equal(0, Samples.Type("Shop.Core", "Order").GetLcom());
            Assert.Equal(0.5f, Samples.Type("Shop.App", "Report").GetLcom());
            // An interface is not measured and gives -1.
            Assert.Equal(-1, Samples.Type("Shop.Core", "IEntity").GetLcom());
        }

        [Fact]
        public void DependencyStructureMatrix()
        {
            // Indices follow the order of Samples.Namespaces() and must all be set before
            // PopulateDsmArray, since a cell's RefIndex is expected to equal the referred
            // namespace's position in this list.
            List<SM_Namespace> namespaces = Samples.Namespaces();
            for (int i = 0; i < namespaces.Count; i++)
            {
                namespaces[i].SetDsMindex(i);
            }
            SM_Namespace core = Samples.Namespace("Shop.Core");
            core.PopulateDsmArray();
            Samples.Namespace("Shop.App").PopulateDsmArray();

            SM_RefCountNs coreToPricing = core.GetfanOutWithRefCountList().Single();
            Assert.Equal(Samples.Namespace("Shop.Core.Pricing"), coreToPricing.RefferedNs);
            Assert.Equal(namespaces.IndexOf(coreToPricing.RefferedNs), coreToPricing.RefIndex);
            Assert.Equal(1, coreToPricing.RefCount);
            SM_RefCountNs appToCore = Samples.Namespace("Shop.App").GetfanOutWithRefCountList().Single();
            Assert.Equal(core, appToCore.RefferedNs);
            // The count is three, matching the three Shop.Core types that OrderService is
            // associated with in ModelTests.
            Assert.Equal(3, appToCore.RefCount);

            SM_Project coreProject = Samples.Project("Shop.Core");
            SM_Project appProject = Samples.Project("Shop.App");
            // Project indices are set by hand here; the RefIndex of 0 asserted below is
            // coreProject's.
            coreProject.SetDsMindex(0);
            appProject.SetDsMindex(1);
            coreProject.PopulateDsmArray();
            appProject.PopulateDsmArray();
            // Nothing in Shop.Core refers into Shop.App, so the Shop.Core project's row has no
            // cells.
            Assert.Empty(coreProject.GetfanOutWithRefCountList());
            SM_RefCountPrj appToCoreProject = appProject.GetfanOutWithRefCountList().Single();
            Assert.Equal(coreProject, appToCoreProject.RefferedPrj);
            Assert.Equal(0, appToCoreProject.RefIndex);
            // The project cell repeats the namespace count, since Shop.App refers only to
            // Shop.Core.
            Assert.Equal(3, appToCoreProject.RefCount);
        }
    }
}
