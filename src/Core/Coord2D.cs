using System;

namespace Libra.Core
{
    /// <summary>
    /// Represents a 2D coordinate (X, Y).
    /// </summary>
    public struct Coord2D : IEquatable<Coord2D>
    {
        /// <summary>The X value of this coordinate.</summary>
        public double X;

        /// <summary>The Y value of this coordinate.</summary>
        public double Y;

        /// <summary>
        /// Initializes a new instance of the <see cref="Coord2D"/> structure.
        /// </summary>
        /// <param name="x">The position on the X axis.</param>
        /// <param name="y">The position on the Y axis.</param>
        public Coord2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Coord2D"/> structure by cloning another one.
        /// </summary>
        /// <param name="to_clone">An existing Coordinate.</param>
        public Coord2D(Coord2D to_clone)
        {
            X = to_clone.X;
            Y = to_clone.Y;
        }

        /// <summary>
        /// Returns a new Coord2D instance equal to this one.
        /// </summary>
        /// <returns></returns>
        public Coord2D Clone()
        {
            return new Coord2D(this);
        }

        /// <summary>
        /// Returns the norm of this cooridnate, or the distance to the origin (0, 0).
        /// </summary>
        public double Norm { get { return AlgebraRoutines.Sqrt(X * X + Y * Y); } }

        /// <summary>
        /// Returns the absolute norm.
        /// </summary>
        public double AbsoluteNorm { get { return AlgebraRoutines.Abs(X) + AlgebraRoutines.Abs(Y); } }

        /// <summary>
        /// Returns true if this coordinate has a norm of 1.0.
        /// </summary>
        public bool IsNormalized { get { return AlgebraRoutines.AlmostEqual(AlgebraRoutines.Sqrt(X * X + Y * Y), 1.0); } }

        /// <summary>
        /// Returns a new Coord2D, with the same direction but a norm of 1.0.
        /// </summary>
        public Coord2D Normalized { get { return this / Norm; } }

        /// <summary>
        /// Returns true if this coordinate points in the same directions as the other one.
        /// </summary>
        /// <param name="other">The other coordinate to check against</param>
        /// <returns></returns>
        public bool IsDirectedLike(Coord2D other)
        {
            // Both sides are scaled to unit length, so only direction counts and length is
            // ignored. A zero vector normalizes to NaN components because 0/0 is NaN.
            return Normalized == other.Normalized;
        }

        /// <summary>
        /// Returns true if this coordinate is parallel to another one. Both parallel and antiparallel results are tested.
        /// </summary>
        /// <param name="other">The other coordinate to test against</param>
        /// <returns></returns>
        public bool IsParallelTo(Coord2D other)
        {
            // Normalizing first makes length irrelevant, and the negated check also accepts
            // opposite directions: (1,2) and (-2,-4) both give (0.447,0.894) up to sign, so they
            // count as parallel.
            var n = Normalized;
            var n2 = other.Normalized;
            return n == n2 || n == -n2;
        }

        /// <summary>
        /// Returns the resultant of the right triangle,
        /// whose hypothenuse is the line connecting this node to the other node.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public double DistanceTo(Coord2D other)
        {
            // The difference is taken before the norm, so the result is the same in either
            // direction: (1,1) to (4,5) gives (3,4), whose norm is 5.
            return (other - this).Norm;
        }

        /// <summary>
        /// Returns a vector that is orthogonal to this one (if this one is not zero).
        /// Returns 0 if you ask the 0.
        /// </summary>
        /// <returns></returns>
        public Coord2D OrthogonalToLeft { get { return new Coord2D(-Y, X); } }

        /// <summary>
        /// Returns a vector that is orthogonal to this one (if this one is not zero).
        /// Returns 0 if you ask the 0.
        /// </summary>
        /// <returns></returns>
        public Coord2D OrthogonalToRight { get { return new Coord2D(Y, -X); } }

        /// <summary>
        /// Returns true if this coordinate is orthogonal to another one.
        /// </summary>
        /// <returns></returns>
        public bool IsOrthogonalTo(Coord2D other)
        {
            // The first clause matches n to n2 rotated left (-Y, X), the second to n2 rotated
            // right (Y, -X). For example, (1,0) against (0,2) normalizes to (1,0) and (0,1), and
            // the second clause holds.
            var n = Normalized;
            var n2 = other.Normalized;
            return (AlgebraRoutines.AlmostEqual(n.X, -n2.Y) && AlgebraRoutines.AlmostEqual(n.Y, n2.X)) ||
                    (AlgebraRoutines.AlmostEqual(n.X, n2.Y) && AlgebraRoutines.AlmostEqual(n.Y, -n2.X));

        }

        /// <summary>
        /// Override default <see cref="Equals(object)"/> method to work with <see cref="Coord2D"/> rather than object.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>A boolean indicating if this object is equal to another.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            // Only a boxed Coord2D gets past here, so a boxed Coord3D with the same X and Y is
            // never equal.
            if (obj.GetType() != this.GetType()) return false;
            else
            {
                Coord2D pos = (Coord2D)obj;
                return Equals(pos);
            }
        }

        /// <summary>
        /// Returns true if this coordinate has the same values as another one.
        /// </summary>
        /// <param name="pos"></param>
        /// <returns>A boolean indicating if this coordinate is equal to another.</returns>
        public bool Equals(Coord2D pos)
        {
            // Each component is compared with the tolerance of AlmostEqual, not exactly.
            return AlgebraRoutines.AlmostEqual(X, pos.X) && AlgebraRoutines.AlmostEqual(Y, pos.Y);
        }

        /// <summary>
        /// Returns a 32 bits integer representing this coordinate.
        /// </summary>
        /// <returns>A 32 bits hashcode.</returns>
        public override int GetHashCode()
        {
            // http://stackoverflow.com/questions/19595112/good-gethashcode-overrides/25446398#25446398
            int hash = unchecked((int)2166136261);
            // Each step multiplies before XOR, so the order of X and Y matters, and (1,2) and
            // (2,1) usually hash differently. The values are rounded as Equals rounds them, so
            // equal coordinates hash alike.
            hash = hash * 16777619 ^ X.Round().GetHashCode();
            hash = hash * 16777619 ^ Y.Round().GetHashCode();
            return hash;
        }

        /// <summary>
        /// Returns true if this coordinate represents the 0 vector.
        /// </summary>
        /// <returns></returns>
        public bool IsZero()
        {
            // Use this rather than comparing Norm to zero before calling Normalized, which divides
            // by the norm.
            return AlgebraRoutines.AlmostEqual(X, 0.0) && AlgebraRoutines.AlmostEqual(Y, 0.0);
        }

        public static bool operator ==(Coord2D A, Coord2D B)
        {
            if (System.Object.ReferenceEquals(A, B)) return true;

            // Equality goes through the tolerant Equals, so two coordinates that differ in their
            // last bits still compare equal.
            return A.Equals(B);
        }

        public static bool operator !=(Coord2D nodeA, Coord2D nodeB)
        {
            // Defined through ==, so both operators keep the same tolerance.
            return !(nodeA == nodeB);
        }

        /// <summary>
        /// Symmetrical vector.
        /// </summary>
        /// <param name="A">The source vector</param>
        /// <returns>A new vector.</returns>
        public static Coord2D operator -(Coord2D A)
        {
            return new Coord2D(-A.X, -A.Y);
        }

        public static Coord2D operator +(Coord2D A, Coord2D B)
        {
            return new Coord2D(A.X + B.X, A.Y + B.Y);
        }

        public static Coord2D operator -(Coord2D A, Coord2D B)
        {
            return new Coord2D(A.X - B.X, A.Y - B.Y);
        }

        public static Coord2D operator *(Coord2D A, Coord2D B)
        {
            // This multiplies per component; it is not a dot product: (2,3)*(4,5) gives (8,15).
            return new Coord2D(A.X * B.X, A.Y * B.Y);
        }

        public static Coord2D operator /(Coord2D A, Coord2D B)
        {
            // A zero component in B gives an infinity or NaN in that component instead of
            // throwing, as double division does.
            return new Coord2D(A.X / B.X, A.Y / B.Y);
        }


        public static Coord2D operator *(double A, Coord2D B)
        {
            return new Coord2D(A * B.X, A * B.Y);
        }

        public static Coord2D operator *(Coord2D B, double A)
        {
            // This delegates to the other order, so scalar*vector and vector*scalar always agree.
            return A * B;
        }


        public static Coord2D operator /(double A, Coord2D B)
        {
            // Each component becomes A over that component: 1/(2,4) gives (0.5,0.25).
            return new Coord2D(A / B.X, A / B.Y);
        }

        public static Coord2D operator /(Coord2D B, double A)
        {
            // Normalized relies on this overload, and dividing by 0 gives infinities or NaN rather
            // than an exception.
            return new Coord2D(B.X / A, B.Y / A);
        }


        /// <summary>
        /// Add another Coord2D to this one.
        /// </summary>
        /// <param name="c"></param>
        public void Add(Coord2D c)
        {
            // This mutates the struct in place. Called on a copy, such as a value returned from a
            // property, it changes only that copy.
            X += c.X;
            Y += c.Y;
        }

        /// <summary>
        /// Multiply this Coord2D by another one.
        /// </summary>
        /// <param name="c"></param>
        public void Multiply(Coord2D c)
        {
            X *= c.X;
            Y *= c.Y;
        }

        /// <summary>
        /// Multiply this Coord2D by a double precision floating point number.
        /// </summary>
        /// <param name="d"></param>
        public void Multiply(double d)
        {
            X *= d;
            Y *= d;
        }

        /// <summary>
        /// Multiply this Coord2D by a 32 bits integer.
        /// </summary>
        /// <param name="i"></param>
        public void Multiply(int i)
        {
            // The int is widened to double before multiplying.
            X *= i;
            Y *= i;
        }

        public void SetZero()
        {
            X = 0.0;
            Y = 0.0;
        }

        public override string ToString()
        {
            // Values are rounded for display, so two coordinates that print the same may still
            // differ.
            return "Coord2D[" + AlgebraRoutines.Round(X) + ";" + AlgebraRoutines.Round(Y) + "]";
        }
    }
}
