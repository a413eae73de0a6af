using System;

namespace Libra.Core
{
    /// <summary>
    /// Represents a component of the graphic statics environment
    /// (Nodes, Edges...)
    /// </summary>
    public abstract class Element : IComparable<Element>, IEquatable<Element>
    {
        /// <summary>
        /// The id alone decides equality, ordering and hashing, so two distinct objects with the
        /// same id are treated as equal.
        /// </summary>
        protected Element(int id) => Id = id;

        /// <summary>
        /// Element's name in the graphic statics environment,
        /// allowing to distinguish a given instance of this object
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Element's UID in the graphic statics environment,
        /// allowing to find the position of the instance in the itemss of this similar type
        /// </summary>
        public readonly int Id;

        public int CompareTo(Element other)
        {
            // Ordering against null throws instead of sorting null first.
            if(other is null) throw new ArgumentException("The other element is not specified");
            else return Id.CompareTo(other.Id);
        }

        public override bool Equals(object other)
        {
            if(other == null) return false;
            else return Equals(other as Element);
        }

        public bool Equals(Element element)
        {
            if(element is null) return false;
            else
            {
                // The reference check is only a shortcut; a matching id is enough, even across
                // subclasses.
                if(ReferenceEquals(this, element)) return true;
                else return Id == element.Id;
            }
        }

        public override int GetHashCode()
        {
            // This is the FNV-1a offset basis and prime applied to the id, so equal ids always
            // give equal hashes.
            int hash = unchecked((int)2166136261);
            hash = (hash * 16777619) ^ Id.GetHashCode();
            return hash;
        }

        public override string ToString() => GetType().Name + " '" + Name + "' element_id:" + Id.ToString();

        public static bool operator ==(Element elementA, Element elementB)
        {
            // As a Node is a reference type, need to check if we compare it to null
            if(elementA is null) return elementB is null;
            // The null check is done with 'is null' so it does not call this operator again.
            return elementA.Equals(elementB);
        }

        public static bool operator !=(Element elementA, Element elementB) => !(elementA == elementB);
    }
}
