/*
 * Three general-purpose types: Arrangement<T>, a List<T> that drops duplicates on construction and
 * on Add; TreeNode<T>, a rooted tree in which each node owns its child list and most queries
 * recurse depth-first from the node they are called on; and Weight, a double clamped to [0, 1]
 * whose equality rounds through AlgebraRoutines and whose arithmetic operators re-clamp every
 * result. Nodes gain parents only through AddChild, so a node built by a public constructor is a
 * root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Libra.Core
{
    /// <summary>
    /// Duplicates are judged by the element type's default equality, through Distinct in the
    /// collection constructor and Contains in Add.
    /// </summary>
    public class Arrangement<T> : List<T>
    {
        public Arrangement(IEnumerable<T> collection) : base(collection.Distinct().ToList()) { }
        public Arrangement(int size) : base(size) { }
        public Arrangement() { }

        // overwrite a method
        public new void Add(T item)
        {
            // Contains scans the whole list, so each Add takes linear time; because this method
            // hides rather than overrides, calls made through a List<T> or IList<T> reference, and
            // AddRange or Insert, reach the base list without the check.
            if (!Contains(item))
                base.Add(item);
        }
    }

    public class TreeNode<T>
    {
        public T Data;
        /// <summary>
        /// Created in every constructor and never replaced; GetChildren and GetChildrenData hand
        /// out copies of it, so outside code can't reorder or remove children.
        /// </summary>
        readonly List<TreeNode<T>> Children;
        /// <summary>
        /// Set only by the private constructor that AddChild uses, so it stays null for roots built
        /// with the public constructors, copies included.
        /// </summary>
        readonly TreeNode<T> Parent;

        public TreeNode(T data)
        {
            this.Data = data;
            this.Children = new List<TreeNode<T>>();
        }

        TreeNode(T data, TreeNode<T> parent) : this(data)
        {
            this.Parent = parent;
        }

        /// <summary>
        /// Rebuilds the structure of to_copy under a new root through AddLineage, so the copy's
        /// nodes are new and its root has no parent, but Data values are assigned, so
        /// reference-type data is shared with the source.
        /// </summary>
        public TreeNode(TreeNode<T> to_copy)
        {
            this.Data = to_copy.Data;
            this.Children = new List<TreeNode<T>>();
            foreach (TreeNode<T> child in to_copy.Children)
                this.AddLineage(child);
        }

        public TreeNode<T> AddChild(T data)
        {
            var tree = new TreeNode<T>(data, this);
            Children.Add(tree);
            return tree;
        }

        /// <summary>
        /// Appends a new child carrying lineage.Data and recurses into lineage's children in order,
        /// cloning the whole subtree under this node; a null lineage adds nothing.
        /// </summary>
        public void AddLineage(TreeNode<T> lineage)
        {
            if (lineage == null) return;
            TreeNode<T> clone = AddChild(lineage.Data);
            foreach (TreeNode<T> member in lineage.Children)
            {
                clone.AddLineage(member);
            }
        }

        public TreeNode<T> GetChild(int i)
        {
            return Children[i];
        }

        public TreeNode<T> GetParent()
        {
            return Parent;
        }

        public List<T> GetChildrenData()
        {
            List<T> output = new List<T>(Children.Count);
            foreach (var child in Children)
                output.Add(child.Data);
            return output;
        }

        public List<TreeNode<T>> GetChildren()
        {
            List<TreeNode<T>> output = new List<TreeNode<T>>(Children.Count);
            foreach (var child in Children)
                output.Add(child);
            return output;
        }

        public bool IsLeaf()
        {
            return Children.Count == 0;
        }

        public bool IsOrphan()
        {
            return Parent == null;
        }

        public int GetChildrenCount()
        {
            return Children.Count;
        }

        /// <summary>
        /// Adds each child's child count to this node's own child count, so only two levels are
        /// counted: a chain root-a-b-c returns 2. PrintTreeAsList uses it only as an initial
        /// capacity.
        /// </summary>
        public int GetDescendanceCount()
        {
            int descendance = GetChildrenCount();
            foreach (TreeNode<T> member in Children)
            {
                descendance += member.GetChildrenCount();
            }
            return descendance;
        }

        public int Height()
        {
            // A leaf has height 0 and each edge adds 1: a root with one child that has one child
            // has height 2.
            int height = 0;
            foreach (TreeNode<T> member in Children)
            {
                int local_h = member.Height() + 1;
                if (local_h > height)
                    height = local_h;
            }
            return height;
        }

        public List<T> LevelData(int level)
        {
            // Level 0 is this node and level n gathers the nodes n edges below it, left to right:
            // with root R, children A and B, and C under A, LevelData(1) is [A, B] and
            // LevelData(2) is [C]; negative or too-deep levels give an empty list.
            if (level < 0)
                return new List<T>();
            if (level == 0)
                return new List<T> { this.Data };
            List<T> output = new List<T>(Children.Count());
            foreach (TreeNode<T> member in Children)
            {
                output.AddRange(member.LevelData(level - 1));
            }
            return output;
        }

        public int LevelBreadth(int level)
        {
            // Counts the same nodes LevelData would return, without building the list.
            if (level < 0)
                return 0;
            if (level == 0)
                return 1;
            int breadth = 0;
            foreach (TreeNode<T> member in Children)
            {
                breadth += member.LevelBreadth(level - 1);
            }
            return breadth;
        }

        /// <summary>
        /// Visits all nodes. Top-down.
        /// </summary>
        /// <param name="visitor"></param>
        //!Recursive Method Alert!
        public void DepthFirstTraverse(Action<T> visitor)
        {
            DepthFirstTraverseRecursive(this, visitor);
        }
        //!Recursive Method Alert!
        void DepthFirstTraverseRecursive(TreeNode<T> treenode, Action<T> visitor)
        {
            // A node is visited before its children, and children in insertion order; recursion
            // depth grows with tree height.
            visitor(treenode.Data);
            foreach (TreeNode<T> child in treenode.Children)
                DepthFirstTraverseRecursive(child, visitor);
        }

        /// <summary>
        /// Visits all nodes and creates a tree clone of the type bearer of visitor return
        /// </summary>
        /// <typeparam name="N"></typeparam>
        /// <param name="visitor"></param>
        /// <returns></returns>
        //!Recursive Method Alert!
        public TreeNode<N> DepthFirstTraverse<N>(Func<T, N> visitor)
        {
            // The root is mapped here and the helper maps only children, so visitor runs once per
            // node in pre-order; the result mirrors this tree's shape with new nodes whose root
            // has no parent.
            TreeNode<N> new_tree = new TreeNode<N>(visitor(Data));
            this.DepthFirstTraverseRecursive(this, visitor, ref new_tree);
            return new_tree;
        }
        //!Recursive Method Alert!
        void DepthFirstTraverseRecursive<N>(TreeNode<T> source_tree, Func<T, N> visitor, ref TreeNode<N> target_tree)
        {
            foreach (var child in source_tree.Children)
            {
                // AddChild on the target node links each clone to its mapped parent, so GetParent
                // works in the new tree.
                var cloned_child = target_tree.AddChild(visitor(child.Data));
                this.DepthFirstTraverseRecursive(child, visitor, ref cloned_child);
            }
        }

        /// <summary>
        /// Returns all data elements that respond to condition. Top-down.
        /// </summary>
        /// <param name="condition"></param>
        ///<returns></returns>
        //!Recursive Method Alert!
        public List<T> DepthFirstSelection(Func<T, bool> condition)
        {
            return DepthFirstSelectionRecursive(this, condition);
        }
        //!Recursive Method Alert!
        List<T> DepthFirstSelectionRecursive(TreeNode<T> source_tree, Func<T, bool> condition)
        {
            List<T> output = new List<T>();
            // Matches come out in pre-order, a node ahead of any match in its subtree.
            if (condition(source_tree.Data))
            {
                output.Add(source_tree.Data);
            }
            foreach (var child in source_tree.Children)
                output.AddRange(DepthFirstSelectionRecursive(child, condition));
            return output;
        }

        /// <summary>
        /// Returns tree as List of printed values. 
        /// </summary>
        /// <param name="printer"></param>
        /// <param name="until_level"></param>
        /// <returns></returns>
        public List<string> PrintTreeAsList(Func<T, string> printer, int until_level)
        {
            // until_level counts edges below this node: 0 prints just this node and a negative
            // value prints nothing.
            if (until_level < 0)
                return new List<string>(0);
            if (until_level == 0)
            {
                return new List<string>(1) { printer(this.Data) };
            }
            List<string> output = new List<string>(this.GetDescendanceCount() + 1);
            output.Add(printer(this.Data));
            foreach (var child in this.Children)
            {
                List<string> sub_tree = child.PrintTreeAsList(printer, until_level - 1);
                foreach (string sub_branch in sub_tree)
                    output.Add("-" + sub_branch);
            }
            return output;
        }

        public List<string> PrintTreeAsList(Func<T, string> printer)
        {
            // Height is the deepest level, so this prints every node.
            return PrintTreeAsList(printer, this.Height());
        }
    }

    public struct Weight
    {
        public double W;

        public Weight(double value)
        {
            // 1.3 becomes 1 and -0.2 or NaN becomes 0; values inside [0, 1] are stored as given.
            if (value > 1)
                W = 1;
            else if (value < 0 || double.IsNaN(value))
                W = 0;
            else W = value;
        }

        /// <summary>
        /// If value is in [lower_bound, upper_bound], set Weight w = value
        /// If value is above upper_bound, set Weight w = 1
        /// If value is lower than lower_bound, set Weight w = 0
        /// </summary>
        /// <param name="value"></param>
        /// <param name="lower_bound"></param>
        /// <param name="upper_bound"></param>
        public Weight(double value, double lower_bound, double upper_bound)
        {
            // Positions value linearly between the bounds: 15 with bounds 10 and 20 gives 0.5.
            if (value > upper_bound)
                W = 1;
            else if (value < lower_bound)
                W = 0;
            else W = (value - lower_bound) / (upper_bound - lower_bound);
        }

        public Weight(Weight to_clone)
        {
            this.W = to_clone.W;
        }

        public Weight Clone()
        {
            return new Weight(this);
        }

        public bool IsMax()
        {
            // Compares exactly, unlike Equals, so 0.99999 is not max even though it equals 1 after
            // rounding.
            return this.W == 1;
        }

        public bool IsMin()
        {
            return this.W == 0;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            // Dispatches on the runtime type to the typed overloads; any other type, a boxed float
            // or long included, gives false.
            if (obj.GetType() == this.GetType())
            {
                Weight Weight = (Weight)obj;
                return Equals(Weight);
            }

            if (obj.GetType() == typeof(double))
            {
                double val = (double)obj;
                return Equals(val);
            }

            if (obj.GetType() == typeof(int))
            {
                int val = (int)obj;
                return Equals(val);
            }

            if (obj.GetType() == typeof(bool))
            {
                bool val = (bool)obj;
                return Equals(val);
            }

            return false;
        }

        public bool Equals(Weight weight)
        {
            return this.W.AlmostEqual(weight.W);
        }

        public bool Equals(double value)
        {
            return this.W.AlmostEqual(value);
        }

        public bool Equals(int value)
        {
            return this.W.AlmostEqual(value);
        }

        public bool Equals(bool value)
        {
            // True matches a weight that rounds to 1 and false one that rounds to 0; 0.5 equals
            // neither.
            return (this.W.AlmostEqual(1) && value) || (this.W.AlmostEqual(0) && !value);
        }

        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = (int)2166136261;
                // Built from the same rounded value that Equals compares, so weights that Equals
                // treats as equal hash alike.
                hash = (hash * 16777619) ^ this.W.Round().GetHashCode();
                return hash;
            }
        }

        public static bool operator ==(Weight A, Weight B)
        {
            if ((object)A == (object)B) return true;

            return A.Equals(B);
        }

        public static bool operator ==(Weight A, double B)
        {
            return A.Equals(B);
        }

        public static bool operator ==(double A, Weight B)
        {
            return B.Equals(A);
        }

        public static bool operator ==(Weight A, int B)
        {
            return A.Equals(B);
        }

        public static bool operator ==(int A, Weight B)
        {
            return B.Equals(A);
        }

        public static bool operator ==(Weight A, bool B)
        {
            return A.Equals(B);
        }

        public static bool operator ==(bool A, Weight B)
        {
            return B.Equals(A);
        }

        public static bool operator !=(Weight A, Weight B)
        {
            return !(A == B);
        }

        public static bool operator !=(Weight A, double B)
        {
            return !(A == B);
        }

        public static bool operator !=(double A, Weight B)
        {
            return !(A == B);
        }

        public static bool operator !=(Weight A, int B)
        {
            return !(A == B);
        }

        public static bool operator !=(int A, Weight B)
        {
            return !(A == B);
        }

        public static bool operator !=(Weight A, bool B)
        {
            return !(A == B);
        }

        public static bool operator !=(bool A, Weight B)
        {
            return !(A == B);
        }

        public static Weight operator +(Weight A, Weight B)
        {
            // Every arithmetic result goes through the clamping constructor: Weight(0.7) +
            // Weight(0.6) gives 1 and Weight(0.3) - Weight(0.5) gives 0.
            return new Weight(A.W + B.W);
        }

        public static Weight operator +(Weight A, double B)
        {
            return new Weight(A.W + B);
        }

        public static Weight operator +(double A, Weight B)
        {
            return B + A;
        }

        public static Weight operator +(Weight A, int B)
        {
            return new Weight(A.W + B);
        }

        public static Weight operator +(int A, Weight B)
        {
            return B + A;
        }

        public static Weight operator +(Weight A, bool B)
        {
            // A bool counts as 1 or 0, so adding true to any weight in [0, 1] gives 1.
            return new Weight(A.W + (B ? 1 : 0));
        }

        public static Weight operator +(bool A, Weight B)
        {
            return B + A;
        }

        public static Weight operator -(Weight A, Weight B)
        {
            return new Weight(A.W - B.W);
        }

        public static Weight operator -(Weight A, double B)
        {
            return new Weight(A.W - B);
        }

        /// <summary>
        /// Evaluates A − B, the number minus the Weight: 0.9 − Weight(0.2) gives Weight(0.7).
        /// </summary>
        public static Weight operator -(double A, Weight B)
        {
            return new Weight(A - B.W);
        }

        public static Weight operator -(Weight A, int B)
        {
            return new Weight(A.W - B);
        }

        public static Weight operator -(int A, Weight B)
        {
            return new Weight(A - B.W);
        }

        public static Weight operator -(Weight A, bool B)
        {
            return new Weight(A.W - (B ? 1 : 0));
        }

        public static Weight operator -(bool A, Weight B)
        {
            return new Weight((A ? 1 : 0) - B.W);
        }

        public static Weight operator *(Weight A, Weight B)
        {
            return new Weight(A.W * B.W);
        }

        public static Weight operator *(double A, Weight B)
        {
            return new Weight(A * B.W);
        }

        public static Weight operator *(Weight A, double B)
        {
            return B * A;
        }

        public static Weight operator *(int A, Weight B)
        {
            return new Weight(A * B.W);
        }

        public static Weight operator *(Weight A, int B)
        {
            return B * A;
        }

        public static Weight operator *(bool A, Weight B)
        {
            // The int product already returns a clamped Weight, which the copy constructor then
            // copies.
            return new Weight((A ? 1 : 0) * B);
        }

        public static Weight operator *(Weight A, bool B)
        {
            return B * A;
        }

        public static Weight operator /(Weight A, Weight B)
        {
            // A zero divisor with a positive dividend gives infinity, which clamps to 1; zero by
            // zero gives NaN, which clamps to 0.
            return new Weight(A.W / B.W);
        }

        public static Weight operator /(double A, Weight B)
        {
            return new Weight(A / B.W);
        }

        public static Weight operator /(Weight A, double B)
        {
            // Dividing by a double above 1 scales down: Weight(0.8) / 2 gives 0.4.
            return new Weight(A.W / B);
        }

        public static Weight operator /(int A, Weight B)
        {
            return new Weight(A / B.W);
        }

        public static Weight operator /(Weight A, int B)
        {
            return new Weight(A.W / B);
        }

        public static Weight operator /(bool A, Weight B)
        {
            return new Weight((A ? 1 : 0) / B);
        }

        public override string ToString()
        {
            // Shows the rounded value, so Weight(0.123456) prints as 0.1235.
            return "Weight[" + this.W.Round().ToString() + "]";
        }
    }
}
