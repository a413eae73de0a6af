/*
 * Checks domain geometry on two shapes: a square with a square hole, and an L-shaped outline. The
 * tests cover point containment, closest point, reachability along a straight line, isovist area
 * and area centroid. Each test builds its own shape and checks exact numbers worked out from the
 * geometry.
 */
using System.Linq;
using Libra.Core;
using LibraHost;
using Rhino.Geometry;
using Xunit;

namespace Libra.Tests
{
    /// <summary>The domain tests and regions that force set domains and transformations rest on.</summary>
    public class GeometryTests
    {
        /// <summary>
        /// A closed outline made of a 10 by 4 arm along x and a 4 by 6 arm along y, for an area of
        /// 64.
        /// </summary>
        private static readonly Curve LShape = new PolylineCurve(new[]
        {
            new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 4, 0), new Point3d(4, 4, 0),
            new Point3d(4, 10, 0), new Point3d(0, 10, 0), new Point3d(0, 0, 0),
        });

        /// <summary>
        /// Only the last two arrays are filled: a 10 by 10 outer boundary and a 2 by 2 void in its
        /// middle.
        /// </summary>
        private static Domain SquareWithVoid() => new Domain(new Point3d[0], new Point3d[0], new LineCurve[0], new LineCurve[0],
            new[] { Host.Rectangle(0, 0, 10, 10) }, new[] { Host.Rectangle(4, 4, 6, 6) });

        [Fact]
        public void PointsInsideOutsideAndOnTheBoundaryOfADomainWithAVoid()
        {
            Domain domain = SquareWithVoid();
            Assert.True(domain.IsPtInside(new Point3d(2, 2, 0), true));
            Assert.False(domain.IsPtInside(new Point3d(5, 5, 0), false));
            Assert.False(domain.IsPtInside(new Point3d(12, 5, 0), false));
            // (10,5) lies on the outer edge, so the second argument decides: with false it counts
            // as inside, with true it does not.
            Assert.True(domain.IsPtInside(new Point3d(10, 5, 0), false));
            Assert.False(domain.IsPtInside(new Point3d(10, 5, 0), true));
            Assert.Equal(new Point3d(10, 5, 0), domain.ClosestPt(new Point3d(12, 5, 0)));
        }

        [Fact]
        public void ReachabilityIsBlockedByTheVoid()
        {
            Domain domain = SquareWithVoid();
            // The segment at y=5 crosses the void between x=4 and x=6, while the one at y=2 passes
            // below it.
            Assert.False(domain.IsPtReachable(new Point3d(2, 5, 0), new Point3d(8, 5, 0)));
            Assert.True(domain.IsPtReachable(new Point3d(2, 2, 0), new Point3d(8, 2, 0)));
        }

        [Fact]
        public void IsovistOfAPointInAnLShapeStopsAtTheReflexCorner()
        {
            // From (8,2) the arm along x is seen whole (40); of the other arm only the triangle
            // under the sight line through the corner (4,4), which meets x=0 at y=6 (4).
            Curve[] isovist = Visibility.IsoVist2D(LShape, new Point3d(8, 2, 0));
            Assert.Single(isovist);
            Assert.Equal(44, AreaMassProperties.Compute(isovist[0]).Area, 3);
            // From the corner square everything is in sight.
            Assert.Equal(64, AreaMassProperties.Compute(Visibility.IsoVist2D(LShape, new Point3d(2, 2, 0))[0]).Area, 3);
        }

        [Fact]
        public void DomainCentroidIsTheAreaCentroid()
        {
            var domain = new Domain(new Point3d[0], new Point3d[0], new LineCurve[0], new LineCurve[0], new[] { LShape }, new Curve[0]);
            Point3d c = domain.DomainCentroid();
            // Arms of area 40 centred at (5,2) and area 24 centred at (2,7) give x = (200+48)/64 =
            // 3.875, and likewise y = (80+168)/64.
            Assert.Equal(3.875, c.X, 6);
            Assert.Equal(3.875, c.Y, 6);
        }
    }
}
