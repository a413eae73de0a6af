using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Libra.Core;
using Libra.GH_Integration;
using LibraHost;
using Rhino.Geometry;
using Xunit;

namespace Libra.Tests
{
    /// <summary>Builds definitions on the stand-in document, as a user wires them.</summary>
    internal static class Definitions
    {
        public static GH_Document NewDocument()
        {
            var doc = new GH_Document();
            Instances.ActiveCanvas.Document = doc;
            return doc;
        }

        public static IGH_Param Values(GH_Document doc, params object[] values) => Host.Values(doc, new Param_GenericObject(), values);

        public static Domain Rectangle(double x0, double y0, double x1, double y1) =>
            new Domain(new Point3d[0], new Point3d[0], new LineCurve[0], new LineCurve[0], new[] { Host.Rectangle(x0, y0, x1, y1) }, new Curve[0]);

        public static T Add<T>(GH_Document doc, params IGH_Param[] inputs) where T : GH_Component, new()
        {
            var component = new T();
            doc.AddObject(component, false);
            for (int i = 0; i < inputs.Length; i++)
                if (inputs[i] != null) component.Params.Input[i].AddSource(inputs[i]);
            return component;
        }

        public static ConstructModel ConstructModel(GH_Document doc, Point3d[] anchors, Vector3d[] vectors, Domain domain = null) =>
            Add<ConstructModel>(doc, Values(doc, anchors.Cast<object>().ToArray()), Values(doc, vectors.Cast<object>().ToArray()),
                Values(doc, domain ?? Rectangle(-5, -5, 15, 12)));

        public static T Output<T>(GH_Component component, int index, int item = 0)
        {
            Assert.True(component.Params.Output[index].VolatileData.Count > item, component.Name + " gave no output " + index);
            Assert.True(component.Params.Output[index].VolatileData[item].CastTo(out T value));
            return value;
        }
    }
}
