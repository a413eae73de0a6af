/*
 * Loads the plugin assembly through the host and checks what it registers, then checks that
 * constructing a model turns each applied vector into an interim force opposing it.
 */
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Libra.Core;
using LibraHost;
using Rhino.Geometry;
using Xunit;

namespace Libra.Tests
{
    public class PluginTests
    {
        [Fact]
        public void LoadsThePluginAndEveryObject()
        {
            var (info, objects) = Host.LoadPlugin(typeof(ModelWithDomain).Assembly.Location);
            Assert.Equal("Libra", info.Name);
            Assert.Equal(31, objects.Count);
            Assert.All(objects, o => Assert.Equal("Libra", o.Category));
        }

        [Fact]
        public void ConstructModelGivesOneInterimForceOpposedToEachAppliedVector()
        {
            var doc = Definitions.NewDocument();
            var vectors = new[] { new Vector3d(0, -1, 0), new Vector3d(1, -3, 0), new Vector3d(0, 2, 0) };
            var model = Definitions.ConstructModel(doc, new[] { new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(5, 8, 0) }, vectors);
            doc.NewSolution(false);

            var result = Definitions.Output<ModelWithDomain>(model, 0);
            // The test pairs interim[i] with vectors[i], so Temp must list the interim forces in
            // the order of the anchors.
            var interim = result.Temp.Select(id => result.Forces.Single(f => f.Id == id)).ToList();
            Assert.Equal(3, interim.Count);
            for (int i = 0; i < 3; i++)
            {
                Vector3d applied = vectors[i];
                Vector3d force = interim[i].Direction * interim[i].Magnitude;
                // (1, -3, 0) must come back as (-1, 3, 0) to 9 places; only X and Y are compared.
                Assert.Equal(-applied.X, force.X, 9);
                Assert.Equal(-applied.Y, force.Y, 9);
            }
        }
    }
}
