using System;
namespace Libra.Core
{
    /// <summary>
    /// Provides additionnal routines on geometry
    /// </summary>
    public static class Geometry2DRoutines
    {
        /// <summary>
        /// Indicates if a 2D orientation is well-defined
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static bool IsWellDefinedOrientation(this Coord2D o) => !o.Equals(new Coord2D(0, 0));

        /// <summary>
        /// Determines if two orientations are well-defined and parallel
        /// </summary>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        /// <returns></returns>
        public static bool AreParallelOrientations(Coord2D o1, Coord2D o2)
        {
            // A zero vector has no direction, so it is never reported as parallel to anything,
            // even another zero vector.
            if(!IsWellDefinedOrientation(o1) || !IsWellDefinedOrientation(o2)) return false;
            return o1.IsParallelTo(o2);
        }

        /// <summary>
        /// Determines if three points are aligned
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <returns></returns>
        public static bool ArePointsAligned(Coord2D p1, Coord2D p2, Coord2D p3)
        => AlgebraRoutines.AlmostEqual((p2.Y - p1.Y) * (p3.X - p2.X), (p2.X - p1.X) * (p3.Y - p2.Y));

        /// <summary>
		/// Determines if a point is on a line
		/// </summary>
		/// <param name="point"></param>
		/// <param name="line_anchor"></param>
		/// <param name="line_orientation"></param>
		/// <returns></returns>
		public static bool IsPointOnLine(Coord2D point, Coord2D line_anchor, Coord2D line_orientation) =>
            IsWellDefinedOrientation(line_orientation) && AlgebraRoutines.AlmostEqual((point.X - line_anchor.X) * line_orientation.Y, (point.Y - line_anchor.Y) * line_orientation.X);

        /// <summary>
        /// Determines the unsigned orthogonal distance of a point from a line
        /// </summary>
        /// <param name="p"></param>
        /// <param name="line_anchor"></param>
        /// <param name="line_orientation"></param>
        /// <returns></returns>
        public static double GetOrthogonalDistance(Coord2D p, Coord2D line_anchor, Coord2D line_orientation)
        {
            // The distance divides by the norm of the orientation, so a zero orientation would
            // divide by zero.
            if(!IsWellDefinedOrientation(line_orientation)) throw new ArgumentException("The orientation of the line must be well-defined");
            // The cross product of the anchor-to-point vector with the orientation gives the
            // parallelogram area; dividing by the base length leaves the height. Example: point
            // (0,3), anchor (0,0), orientation (2,0) gives |0*0 - 3*2| / 2 = 3.
            return Math.Abs((p.X - line_anchor.X) * line_orientation.Y - (p.Y - line_anchor.Y) * line_orientation.X) / line_orientation.Norm;
        }

        /// <summary>
        /// Determines if a point belongs to an segment
        /// </summary>
        /// <param name="p"></param>
        /// <param name="pA"></param>
        /// <param name="pB"></param>
        /// <returns></returns>
        public static bool IsPointOnSegment(Coord2D p, Coord2D pA, Coord2D pB)
        => ArePointsAligned(p, pA, pB) && AlgebraRoutines.IsBoundedBy(p.X, pA.X, pB.X) && AlgebraRoutines.IsBoundedBy(p.Y, pA.Y, pB.Y);

        /// <summary>
		/// Determines if a point belongs to a circle
		/// </summary>
		/// <param name="p"></param>
		/// <param name="center"></param>
		/// <param name="radius"></param>
		/// <returns></returns>
		public static bool IsPointOnCircle(Coord2D p, Coord2D center, double radius)
            => AlgebraRoutines.AlmostEqual(AlgebraRoutines.Pow(radius, 2), AlgebraRoutines.Pow(center.X - p.X, 2) + AlgebraRoutines.Pow(center.Y - p.Y, 2));

        /// <summary>
		/// Gets the line-line intersection of two lines, 
        /// modelling them as infinite sets defined by their anchor and orientation
		/// </summary>
		/// <param name="p1"></param>
		/// <param name="o1"></param>
		/// <param name="p2"></param>
		/// <param name="o2"></param>
		/// <returns></returns>
		public static Coord2D[] Get_LL_Intersection(Coord2D p1, Coord2D o1, Coord2D p2, Coord2D o2)
        {
            // Both orientations are checked before the parallel test, so a zero orientation throws
            // here instead of reading as "no intersection".
            if(!IsWellDefinedOrientation(o1)) throw new ArgumentException("The orientation of the first line must be well-defined");
            if(!IsWellDefinedOrientation(o2)) throw new ArgumentException("The orientation of the second line must be well-defined");

            // If the lines are parallel, they can't intersects
            if(AreParallelOrientations(o1, o2)) return new Coord2D[] { };

            // One line can be expressed with the implicit line equation ax + by + c = 0.
            var c_1 = o1.X * o2.Y - o1.Y * o2.X;
            // c_1 is the cross product of the two orientations; it is nonzero here because
            // parallel orientations already returned.
            var c_2 = p2.X * o2.Y - p2.Y * o2.X;
            var c_3 = p1.X * o1.Y - p1.Y * o1.X;

            // Using Cramer's rule, the intersection of two lines can then be found:
            var x = (o1.X * c_2 - o2.X * c_3) / c_1;
            // Example: p1 (0,0), o1 (1,0), p2 (2,-1), o2 (0,1) gives c_1 = 1, c_2 = 2, c_3 = 0, so
            // the result is (2,0).
            var y = (o1.Y * c_2 - o2.Y * c_3) / c_1;

            // The result holds at most one point; callers test the array length rather than
            // checking for null.
            return new Coord2D[] { new Coord2D(x, y) };
        }

        /// <summary>
        /// Gets the intersection between a line [p, o] and a segment [pA, pB]
        /// </summary>
        /// <param name="p"></param>
        /// <param name="o"></param>
        /// <param name="pA"></param>
        /// <param name="pB"></param>
        /// <returns></returns>
        public static Coord2D[] Get_LS_Intersection(Coord2D p, Coord2D o, Coord2D pA, Coord2D pB)
        {
            // The degenerate-segment case below needs a valid line, so the orientation is checked
            // first.
            if(!IsWellDefinedOrientation(o)) throw new ArgumentException("The orientation of the line must be well-defined");
            // If the segment is actually a point, then the intersection is bounded to be this one,
            // or nothing when the point is off the line
            if(pA == pB) return IsPointOnLine(pA, p, o) ? new Coord2D[] { pA } : new Coord2D[] { };

            // The segment is extended to a full line.
            var res = Get_LL_Intersection(p, o, pA, pB - pA);

            // A segment that is collinear with the line counts as parallel, so it yields an empty
            // result rather than an overlap.
            if(res.Length == 1 && IsPointOnSegment(res[0], pA, pB)) return res;
            else return new Coord2D[] { };
        }

        /// <summary>
        /// Gets the intersection between a line and a circle
        /// </summary>
        /// <param name="p"></param>
        /// <param name="o"></param>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        /// <returns></returns>
        public static Coord2D[] Get_LC_Intersections(Coord2D p, Coord2D o, Coord2D center, double radius)
        {
            // A zero-radius circle that lies off the line falls through to the general distance
            // test below.
            if(!IsWellDefinedOrientation(o)) throw new ArgumentException("The orientation of the line must be well-defined");
            // If the circle is actually a point, then it can only intersect if the
            // point is also on the line.
            if(AlgebraRoutines.AlmostEqual(radius, 0) && IsPointOnLine(center, p, o)) return new Coord2D[] { center };

            // Using the unit direction makes the squared-norm denominators below equal to 1.
            var o_n = o.Normalized;

            var d = GetOrthogonalDistance(center, p, o_n);
            // Rounding lets a line that misses the circle by less than the rounding tolerance be
            // treated as tangent.
            if(AlgebraRoutines.Round(d - radius) <= 0)
            {
                // This is the orthogonal projection of the center onto the line, which is the
                // midpoint of the chord.
                var project_center = new Coord2D((o_n.X * (center.X * o_n.X + center.Y * o_n.Y)
                    + o_n.Y * (p.X * o_n.Y - p.Y * o_n.X)) / (AlgebraRoutines.Pow(o_n.X, 2) + AlgebraRoutines.Pow(o_n.Y, 2)), (o_n.X * (-p.X * o_n.Y + p.Y * o_n.X)
                    + o_n.Y * (center.X * o_n.X + center.Y * o_n.Y)) / (AlgebraRoutines.Pow(o_n.X, 2) + AlgebraRoutines.Pow(o_n.Y, 2)));

                // If the line is tangent to the circle
                if(AlgebraRoutines.AlmostEqual(d, radius))
                {
                    // A tangent line gives exactly one point, so callers can tell it apart from a
                    // secant.
                    return new Coord2D[] { project_center };
                }
                else // The line intersect the circle in two points
                {
                    // Half the chord length follows from Pythagoras. Example: radius 5 and
                    // distance 3 give 4 on each side of the projection.
                    var dp = Math.Sqrt(AlgebraRoutines.Pow(radius, 2) - AlgebraRoutines.Pow(d, 2)) / (AlgebraRoutines.Pow(o_n.X, 2) + AlgebraRoutines.Pow(o_n.Y, 2));
                    var res1 = new Coord2D(project_center.X - dp * o_n.X, project_center.Y - dp * o_n.Y);
                    var res2 = new Coord2D(project_center.X + dp * o_n.X, project_center.Y + dp * o_n.Y);
                    return new Coord2D[] { res1, res2 };
                }
            }
            else return new Coord2D[] { };
        }

        /// <summary>
        /// Gets the Intersection between a circle and a segment
        /// </summary>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        /// <param name="pA"></param>
        /// <param name="pB"></param>
        /// <returns></returns>
        public static Coord2D[] Get_CS_Intersections(Coord2D center, double radius, Coord2D pA, Coord2D pB)
        {
            // If the segment is actually a point, then the intersection is bounded to be this one
            if(pA == pB)
            {
                // A degenerate segment would make Get_LC_Intersections throw on its zero
                // orientation, so it is handled here.
                if(IsPointOnCircle(pA, center, radius)) return new Coord2D[] { pA };
                else return new Coord2D[] { };
            }

            // The line points are filtered against the segment bounds, so the result keeps the
            // line order of the points that survive.
            var lc = Get_LC_Intersections(pA, pB - pA, center, radius);

            // With two line hits, either, both or neither may lie within the segment.
            if(lc.Length == 2)
            {
                if(IsPointOnSegment(lc[0], pA, pB))
                {
                    if(IsPointOnSegment(lc[1], pA, pB)) return new[] { lc[0], lc[1] };
                    else return new[] { lc[0] };
                }
                else
                {
                    if(IsPointOnSegment(lc[1], pA, pB)) return new[] { lc[1] };
                    else return new Coord2D[] { };
                }
            }
            else if(lc.Length == 1)
            {
                if(IsPointOnSegment(lc[0], pA, pB)) return new[] { lc[0] };
                else return new Coord2D[] { };
            }
            else return new Coord2D[] { };
        }
    }
}
