using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Libra.Core
{
    /// <summary>
    /// Helpers for presenting a model's metrics.
    /// </summary>
    public static class HelpFunctions
    {
        /// <summary>
        /// The legend names of the eight metrics ComputeMetrics gives, in its order.
        /// </summary>
        private static readonly string[] MetricNames = {
            "# of bars", "# of nodes", "# of bar intersections", "static action",
            "min bar length", "max bar length", "min force magnitude", "max force magnitude" };

        /// <summary>
        /// A spider graph of the weighted values in the plane: one axis per value, evenly spaced
        /// round the plane's origin, of length size times scale. Returns the closed grid polygons
        /// (at a quarter, a half, three quarters and the whole length), the axes, the closed
        /// polygon of the weighted values (each as a share of the largest), the legend lines
        /// ("name: value") and the same lines as text placed beyond each axis's end, radialDistance
        /// further out and verticalDistance further from the graph's middle line.
        /// </summary>
        public static Tuple<List<List<Point3d>>, List<Point3d[]>, List<Point3d>, List<string>, List<TextEntity>> BuildSpiderGraph(
            double[] values, double[] weights, Plane plane, double size, double scale, double textHeight, double verticalDistance, double radialDistance)
        {
            int n = values.Length;
            double radius = size * scale;
            Point3d center = plane.Origin;
            Vector3d[] axes = Enumerable.Range(0, n)
                .Select(i => plane.XAxis * Math.Sin(2 * Math.PI * i / n) + plane.YAxis * Math.Cos(2 * Math.PI * i / n)).ToArray();

            var grid = new List<List<Point3d>>();
            foreach (double share in new[] { 0.25, 0.5, 0.75, 1.0 })
            {
                var ring = axes.Select(a => center + a * (radius * share)).ToList();
                ring.Add(ring[0]);
                grid.Add(ring);
            }
            var axisLines = axes.Select(a => new[] { center, center + a * radius }).ToList();

            double[] weighted = values.Select((v, i) => Math.Max(0, v * (i < weights.Length ? weights[i] : 1))).ToArray();
            double largest = weighted.Max();
            var polygon = axes.Select((a, i) => center + a * (largest > 0 ? radius * weighted[i] / largest : 0)).ToList();
            polygon.Add(polygon[0]);

            var legend = values.Select((v, i) => MetricNames[i] + ": " + v).ToList();
            var texts = axes.Select((a, i) =>
            {
                double side = Math.Abs(a * plane.YAxis) < 1e-9 ? 0 : Math.Sign(a * plane.YAxis);
                Point3d at = center + a * (radius + radialDistance) + plane.YAxis * (side * verticalDistance);
                return new TextEntity { PlainText = legend[i], TextHeight = textHeight, Plane = new Plane(at, plane.XAxis, plane.YAxis) };
            }).ToList();

            return Tuple.Create(grid, axisLines, polygon, legend, texts);
        }
    }
}
