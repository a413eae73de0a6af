using System;

namespace Libra.Core
{
    /// <summary>
    /// Represents a 3D coordinate (X, Y, Z).
    /// </summary>
    public struct Coord3D : IEquatable<Coord3D>, IComparable<Coord3D>
    {
        /// <summary>The X value of this coordinate.</summary>
        public double X;

        /// <summary>The Y value of this coordinate.</summary>
        public double Y;

        /// <summary>The Z value of this coordinate.</summary>
        public double Z;

        /// <summary>
        /// Initializes a new instance of the <see cref="Coord3D"/> structure.
        /// </summary>
        /// <param name="x">The position on the X axis.</param>
        /// <param name="y">The position on the Y axis.</param>
        /// <param name="z">The position on the Z axis.</param>
        public Coord3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Coord3D"/> structure by cloning another one.
        /// </summary>
        /// <param name="to_clone">An existing Coordinate.</param>
        public Coord3D(Coord3D to_clone)
        {
            X = to_clone.X;
            Y = to_clone.Y;
            Z = to_clone.Z;
        }

        /// <summary>
        /// Returns a new <see cref="Coord3D"/> instance equal to this one.
        /// </summary>
        /// <returns></returns>
        public Coord3D Clone()
        {
            return new Coord3D(this);
        }

        /// <summary>
        /// Returns the norm of this cooridnate, or the distance to the origin (0, 0, 0).
        /// </summary>
        public double Norm { get { return AlgebraRoutines.Sqrt(X * X + Y * Y + Z * Z); } }

        /// <summary>
        /// Returns true if this coordinate has a norm of 1.0.
        /// </summary>
        public bool IsNormalized { get { return AlgebraRoutines.AlmostEqual(AlgebraRoutines.Sqrt(X * X + Y * Y + Z * Z), 1.0); } }

        /// <summary>
        /// Returns the resultant of the three axes.
        /// </summary>
        public double AbsoluteNorm { get { return AlgebraRoutines.Abs(X) + AlgebraRoutines.Abs(Y) + AlgebraRoutines.Abs(Z); } }

        /// <summary>
        /// Returns a new Coord3D, with the same direction but a norm of 1.0.
        /// </summary>
        public Coord3D Normalized { get { return this / Norm; } }

        /// <summary>
        /// Returns true if this coordinate points in the same directions as the other one.
        /// </summary>
        /// <param name="other">The other coordinate to check against</param>
        /// <returns></returns>
        public bool IsDirectedLike(Coord3D other)
        {
            // Length is ignored here. A zero vector normalizes to NaN, since the norm is 0.
            return Normalized == other.Normalized;
        }


        /// <summary>
        /// Returns true if this coordinate is parallel to another one. Both parallel and antiparallel results are tested.
        /// </summary>
        /// <param name="other">The other coordinate to test against</param>
        /// <returns></returns>
        public bool IsParallelTo(Coord3D other)
        {
            var n = Normalized;
            var n2 = other.Normalized;
            // The negated check accepts opposite directions, so (0,0,1) and (0,0,-3) are parallel.
            return n == n2 || n == -n2;
        }

        /// <summary>
        /// Returns the resultant of the right triangle,
        /// whose hypothenuse is the line connecting this node to the other node.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public double DistanceTo(Coord3D other)
        {
            // The result is symmetric: (0,0,0) to (1,2,2) gives (1,2,2), whose norm is 3.
            return (other - this).Norm;
        }

        /// <summary>
        /// Override default <see cref="Equals(object)"/> method to work with <see cref="Coord3D"/> rather than object.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>A boolean indicating if this object is equal to another.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            // A boxed Coord2D or any other type is never equal, even with matching X and Y.
            if (obj.GetType() != this.GetType()) return false;

            Coord3D pos = (Coord3D)obj;
            return Equals(pos);
        }

        public bool Equals(Coord3D pos)
        {
            // Equality is tolerant per component, so == and != share the tolerance of AlmostEqual.
            return AlgebraRoutines.AlmostEqual(X, pos.X) && AlgebraRoutines.AlmostEqual(Y, pos.Y) && AlgebraRoutines.AlmostEqual(Z, pos.Z);
        }

        /// <summary>
        /// Returns a 32 bits integer representing this coordinate.
        /// </summary>
        /// <returns>A 32 bits hashcode.</returns>
        public override int GetHashCode()
        {
            // http://stackoverflow.com/questions/19595112/good-gethashcode-overrides/25446398#25446398
            int hash = unchecked((int)2166136261);
            // Mixing is order dependent, so permuting X, Y and Z usually changes the hash. The
            // values are rounded as Equals rounds them, so equal coordinates hash alike.
            hash = hash * 16777619 ^ X.Round().GetHashCode();
            hash = hash * 16777619 ^ Y.Round().GetHashCode();
            hash = hash * 16777619 ^ Z.Round().GetHashCode();
            return hash;
        }

        public int CompareTo(object obj)
        {
            // Unboxing throws InvalidCastException for a non-Coord3D and NullReferenceException
            // for null.
            Coord3D oth = (Coord3D)obj;
            return CompareTo(oth);
        }

        public int CompareTo(Coord3D other)
        {
            // Ordering is by length only and compares norms exactly, without tolerance. (1,0,0)
            // and (0,1,0) compare as 0 even though == is false for them.
            double thisNorm = Norm;
            double otherNorm = other.Norm;
            if (thisNorm < otherNorm)
            {
                return -1;
            }
            else if (thisNorm > otherNorm)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Returns true if this coordinate represents the 0 vector.
        /// </summary>
        /// <returns></returns>
        public bool IsZero()
        {
            return AlgebraRoutines.AlmostEqual(X, 0.0) && AlgebraRoutines.AlmostEqual(Y, 0.0) && AlgebraRoutines.AlmostEqual(Z, 0.0);
        }

        public static bool operator ==(Coord3D A, Coord3D B)
        {
            // Equality is decided by the tolerant Equals below.
            if (System.Object.ReferenceEquals(A, B)) return true;

            return A.Equals(B);
        }

        public static bool operator !=(Coord3D nodeA, Coord3D nodeB)
        {
            return !(nodeA == nodeB);
        }

        /// <summary>
        /// Symmetrical vector.
        /// </summary>
        /// <param name="A">The source vector</param>
        /// <returns>A new vector.</returns>
        public static Coord3D operator -(Coord3D A)
        {
            return new Coord3D(-A.X, -A.Y, -A.Z);
        }

        public static Coord3D operator +(Coord3D A, Coord3D B)
        {
            return new Coord3D(A.X + B.X, A.Y + B.Y, A.Z + B.Z);
        }

        public static Coord3D operator -(Coord3D A, Coord3D B)
        {
            return new Coord3D(A.X - B.X, A.Y - B.Y, A.Z - B.Z);
        }

        /// <summary>
        /// This is a per-component product, not a dot or cross product: (1,2,3)*(4,5,6) gives
        /// (4,10,18).
        /// </summary>
        public static Coord3D operator *(Coord3D A, Coord3D B)
        {
            return new Coord3D(A.X * B.X, A.Y * B.Y, A.Z * B.Z);
        }

        public static Coord3D operator /(Coord3D A, Coord3D B)
        {
            // A zero component in B yields an infinity or NaN in that component; no exception is
            // thrown.
            return new Coord3D(A.X / B.X, A.Y / B.Y, A.Z / B.Z);
        }


        public static Coord3D operator *(double A, Coord3D B)
        {
            return new Coord3D(A * B.X, A * B.Y, A * B.Z);
        }

        public static Coord3D operator *(Coord3D B, double A)
        {
            // This delegates, so both operand orders give the same result.
            return A * B;
        }


        public static Coord3D operator /(double A, Coord3D B)
        {
            // Each component is A divided by that component: 2/(1,4,8) gives (2,0.5,0.25).
            return new Coord3D(A / B.X, A / B.Y, A / B.Z);
        }

        public static Coord3D operator /(Coord3D B, double A)
        {
            // Normalized uses this overload. Dividing by a zero norm gives NaN components.
            return new Coord3D(B.X / A, B.Y / A, B.Z / A);
        }

        public override string ToString()
        {
            // The output is rounded, so equal-looking strings do not imply equal values.
            return "Coord3D[" + AlgebraRoutines.Round(X) + ";" + AlgebraRoutines.Round(Y) + ";" + AlgebraRoutines.Round(Z) + "]";
        }
    }
}
