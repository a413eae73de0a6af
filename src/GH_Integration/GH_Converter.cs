using System;
using System.Collections.Generic;
using System.Linq;
using Libra.Core;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Libra.GH_Integration
{
    public static class GH_Converter
    {
        /// <summary>
        /// TryGetItem.
        /// </summary>
        /// <param name="paramID"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool TryGetItem<T>(this IGH_DataAccess DA, int paramID, out T item)
        {
            // Returns false only when the input yields no data or the cast fails. An exception
            // thrown during conversion is swallowed, and the method then returns true with item
            // still at default(T).
            object obj = null;
            item = default(T);
            if (!DA.GetData(paramID, ref obj)) return false;

            try
            {
                if (GH_Convert.ToGoo(obj).CastTo(out T x)) item = x;
                else return false;
            }
            catch { }

            return true;
        }

        /// <summary>
        /// TryGetList.
        /// </summary>
        /// <param name="paramID"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool TryGetList<T>(this IGH_DataAccess DA, int paramID, out List<T> list)
        {
            // The list is always non-null, even when false is returned.
            list = new List<T>();
            if (!DA.GetDataList(paramID, list)) return false;

            return true;
        }

        /// <summary>
        /// TryGetTree.
        /// </summary>
        /// <param name="paramID"></param>
        /// <param name="tree"></param>
        /// <returns></returns>
        public static bool TryGetTree<T>(this IGH_DataAccess DA, int paramID, out DataTree<T> tree)
        {
            tree = new DataTree<T>();
            if (!DA.GetDataTree(paramID, out GH_Structure<IGH_Goo> GH_Tree)) return false;

            try
            {
                GH_Path path = new GH_Path(0);
                for (int i = 0; i < GH_Tree.Branches.Count; i++)
                {
                    for (int j = 0; j < GH_Tree.Branches[i].Count; j++)
                    {
                        // A single item that cannot be cast makes the whole call return false,
                        // leaving a partly filled tree in the out parameter. The input paths are
                        // not kept: branch i is renumbered as the flat path {i}, so a nested input
                        // like {0;1} becomes {1}.
                        if (!GH_Convert.ToGoo(GH_Tree.get_DataList(i)[j]).CastTo(out T x)) return false;
                        tree.Add(x, path);
                    }
                    path = path.Increment(0);
                }
            }
            catch { }

            return true;
        }

        /// <summary>
        /// TryGetArray2D.
        /// </summary>
        /// <param name="paramID"></param>
        /// <param name="array"></param>
        /// <returns></returns>
        public static bool TryGetArray2D<T>(this IGH_DataAccess DA, int paramID, out T[,] array)
        {
            array = new T[0, 0];
            if (!DA.GetDataTree(paramID, out GH_Structure<IGH_Goo> GH_Tree)) return false;
            // Rejects ragged trees, where branches differ in length. An empty tree passes as 0 by
            // 0.
            if (!GH_Tree.IsArray2D<IGH_Goo>(out int rows, out int columns)) return false;

            array = new T[rows, columns];
            try
            {
                for (int i = 0; i < GH_Tree.Branches.Count; i++)
                    for (int j = 0; j < GH_Tree.Branches[i].Count; j++)
                    {
                        // A failed cast returns false, and the partly filled array is still handed
                        // back through the out parameter.
                        if (!GH_Convert.ToGoo(GH_Tree.get_DataList(i)[j]).CastTo(out T x)) return false;
                        array[i, j] = x;
                    }
            }
            catch { }

            return true;
        }

        /// <summary>
        /// ToPoints.
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="duplicate"></param>
        /// <returns></returns>
        internal static Point3d[] ToPoints(this Curve curve, bool duplicate = false)
        {
            List<Point3d> points = new List<Point3d>();
            // An invalid curve yields an empty array. Only segment start points are collected, so
            // an open polyline loses its final end point.
            if (curve.IsValid)
            {
                foreach (Curve segment in curve.DuplicateSegments())
                    points.Add(segment.PointAtStart);

                // Repeats the first point to close the sequence; a curve with no segments has no
                // point to repeat.
                if (duplicate && points.Count > 0) points.Add(points[0]);
            }
            return points.ToArray();
        }

        /// <summary>
        /// ToPoints.
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="duplicate"></param>
        /// <returns></returns>
        public static Point3d[] ToPoints(this Curve[] curve, bool duplicate = false)
        {
            List<Point3d> points_list = new List<Point3d>();
            // The points of all curves are joined into one flat array, and with duplicate set each
            // curve gets its own closing point.
            if (curve.Length != 0)
                foreach (Curve crv in curve)
                    points_list.AddRange(ToPoints(crv, duplicate));

            return points_list.ToArray();
        }

        /// <summary>
        /// ToPoints.
        /// </summary>
        /// <param name="segment"></param>
        /// <returns></returns>
        internal static Point3d[] ToPoints(this LineCurve segment) => new Point3d[2] { segment.PointAtStart, segment.PointAtEnd };


        /// <summary>
        /// ToPoint3d.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static Point3d ToPoint3d(this Coord3D c) => new Point3d(c.X, c.Y, c.Z);

        /// <summary>
        /// ToPoint3d.
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static Point3d[] ToPoint3d(this Coord3D[] arr)
        {
            Point3d[] points = new Point3d[arr.Length];
            for (int i = 0; i < arr.Length; i++) points[i] = arr[i].ToPoint3d();

            return points;
        }

        /// <summary>
        /// ToPoint3d.
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<Point3d> ToPoint3d(this IEnumerable<Coord3D> list)
        {
            // Count() walks a lazy sequence once, and the foreach that follows enumerates it a
            // second time.
            List<Point3d> points = new List<Point3d>(list.Count());
            foreach (Coord3D c in list) points.Add(c.ToPoint3d());

            return points;
        }

        /// <summary>
        /// ToPoint3d.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static Point3d ToPoint3d(this Coord2D c) => new Point3d(c.X, c.Y, 0);

        /// <summary>
        /// ToPoint3d.
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static Point3d[] ToPoint3d(this Coord2D[] arr)
        {
            Point3d[] points = new Point3d[arr.Length];
            for (int i = 0; i < arr.Length; i++) points[i] = arr[i].ToPoint3d();

            return points;
        }

        /// <summary>
        /// ToPoint3d.
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<Point3d> ToPoint3d(this IEnumerable<Coord2D> list)
        {
            // Count() walks a lazy sequence once, and the foreach that follows enumerates it a
            // second time.
            List<Point3d> points = new List<Point3d>(list.Count());
            foreach (Coord2D c in list) points.Add(c.ToPoint3d());

            return points;
        }



        /// <summary>
        /// ToVector3d.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static Vector3d ToVector3d(this Coord3D c) => new Vector3d(c.X, c.Y, c.Z);

        /// <summary>
        /// ToVector3d.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static List<Vector3d> ToVector3d(this IEnumerable<Coord3D> c)
        {
            // Count() walks a lazy sequence once, and the foreach that follows enumerates it a
            // second time.
            List<Vector3d> vectors = new List<Vector3d>(c.Count());
            foreach (Coord3D p in c) vectors.Add(p.ToVector3d());

            return vectors;
        }

        /// <summary>
        /// ToVector3d.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static Vector3d ToVector3d(this Coord2D c) => new Vector3d(c.X, c.Y, 0);

        /// <summary>
        /// ToVector3d.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static List<Vector3d> ToVector3d(this IEnumerable<Coord2D> c)
        {
            // Count() walks a lazy sequence once, and the foreach that follows enumerates it a
            // second time.
            List<Vector3d> vectors = new List<Vector3d>(c.Count());
            foreach (Coord2D p in c) vectors.Add(p.ToVector3d());

            return vectors;
        }



        /// <summary>
        /// ToCoord3D.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static Coord3D ToCoord3D(this Point3d p) => new Coord3D(p.X, p.Y, p.Z);

        public static Coord3D ToCoord3D(this Vector3d v) => new Coord3D(v.X, v.Y, v.Z);

        /// <summary>
        /// Drops Z, so the 2D round trip through ToPoint3d comes back with Z = 0.
        /// </summary>
        public static Coord2D ToCoord2D(this Point3d p) => new Coord2D(p.X, p.Y);

        /// <summary>
        /// Drops Z, so the 2D round trip through ToVector3d comes back with Z = 0.
        /// </summary>
        public static Coord2D ToCoord2D(this Vector3d v) => new Coord2D(v.X, v.Y);

        /// <summary>
        /// ToCoord3D.
        /// </summary>
        /// <param name="segment"></param>
        /// <returns></returns>
        public static Tuple<Coord3D,Coord3D> ToCoord3D(this Line segment) 
            => new Tuple<Coord3D, Coord3D>(segment.PointAt(0).ToCoord3D(), segment.PointAt(1).ToCoord3D());

        /// <summary>
        /// ToCoord3D.
        /// </summary>
        /// <param name="segments"></param>
        /// <returns></returns>
        public static List<Tuple<Coord3D, Coord3D>> ToCoord3D(this List<Line> segments)
        {
            List<Tuple<Coord3D, Coord3D>> list = new List<Tuple<Coord3D, Coord3D>>();
            foreach (Line l in segments) list.Add(l.ToCoord3D());
            
            return list;
        }



        /// <summary>
        /// IsArray2D.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tree"></param>
        /// <param name="rows"></param>
        /// <param name="columns"></param>
        /// <returns></returns>
        public static bool IsArray2D<T>(this DataTree<T> tree, out int rows, out int columns)
        {
            // The column count is taken from the first branch, and every later branch must match
            // it. With no branches, the result is true with 0 rows and 0 columns.
            rows = tree.Branches.Count;
            columns = 0;
            if (rows > 0) columns = tree.Branches[0].Count;
            else return true;

            for (int i = 1; i < rows; i++)  //starts at 1 to skip the first branch
                if (columns != tree.Branches[i].Count())
                    return false;

            return true;
        }

        /// <summary>
        /// IsArray2D.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tree"></param>
        /// <returns></returns>
        public static bool IsArray2D<T>(this DataTree<T> tree) => tree.IsArray2D(out _, out _);

        /// <summary>
        /// IsArray2D.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tree"></param>
        /// <param name="rows"></param>
        /// <param name="columns"></param>
        /// <returns></returns>
        public static bool IsArray2D<T>(this GH_Structure<T> tree, out int rows, out int columns) where T : IGH_Goo
        {
            // Works the same way as the DataTree overload: the first branch sets the column count,
            // and an empty tree reports true with 0 rows and 0 columns.
            rows = tree.Branches.Count;
            columns = 0;
            if (rows > 0) columns = tree.Branches[0].Count;
            else return true;

            for (int i = 1; i < rows; i++)  //starts at 1 to skip the first branch
                if (columns != tree.Branches[i].Count())
                    return false;

            return true;
        }

        /// <summary>
        /// IsArray2D.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tree"></param>
        /// <returns></returns>
        public static bool IsArray2D<T>(this GH_Structure<T> tree) where T : IGH_Goo => tree.IsArray2D(out _, out _);



        /// <summary>
        /// ToArray2D.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tree"></param>
        public static T[,] ToArray2D<T>(this DataTree<T> tree)
        {
            // One row per branch, as many columns as the longest branch; shorter rows keep
            // default values at the end.
            T[,] array = new T[tree.Branches.Count, tree.Branches.Select(branch => branch.Count).DefaultIfEmpty(0).Max()];
            for (int i = 0; i < tree.Branches.Count; i++)
            {
                for (int j = 0; j < tree.Branches[i].Count; j++)
                {
                    array[i, j] = tree.Branches[i][j];
                }
            }

            return array;
        }

        public static int[,] ToArray2D(this GH_Structure<GH_Integer> tree)
        {
            // As many columns as the longest branch, as for a DataTree.
            int[,] array = new int[tree.Branches.Count, tree.Branches.Select(branch => branch.Count).DefaultIfEmpty(0).Max()];
            for (int i = 0; i < tree.Branches.Count; i++)
                for (int j = 0; j < tree.Branches[i].Count; j++)
                    array[i, j] = tree.Branches[i][j].Value;

            return array;
        }

        public static double[,] ToArray2D(this GH_Structure<GH_Number> tree)
        {
            // As many columns as the longest branch, as for a DataTree.
            double[,] array = new double[tree.Branches.Count, tree.Branches.Select(branch => branch.Count).DefaultIfEmpty(0).Max()];
            for (int i = 0; i < tree.Branches.Count; i++)
                for (int j = 0; j < tree.Branches[i].Count; j++)
                    array[i, j] = tree.Branches[i][j].Value;

            return array;
        }



        /// <summary>
        /// ToListOfLists.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tree"></param>
        public static List<List<T>> ToListOfLists<T>(this DataTree<T> tree)
        {
            // Branches become lists in branch order, and their paths are dropped.
            List<List<T>> lists = new List<List<T>>(tree.Branches.Count);
            for (int i = 0; i < tree.Branches.Count; i++)
            {
                lists.Add(new List<T>());
                for (int j = 0; j < tree.Branches[i].Count; j++)
                {
                    lists[i].Add(tree.Branches[i][j]);
                }
            }

            return lists;
        }



        /// <summary>
        /// ToGHStructure.
        /// </summary>
        /// <param name="array2D"></param>
        /// <returns></returns>
        public static GH_Structure<GH_Number> ToGHStructure(this double[,] array2D)
        {
            GH_Structure<GH_Number> tree = new GH_Structure<GH_Number>();
            // Row i becomes branch {i}. An array with zero columns still advances the path, but no
            // branch is created, so later rows are not renumbered to fill the gap.
            GH_Path path = new GH_Path(0);
            for (int i = 0; i < array2D.GetLength(0); i++)
            {
                for (int j = 0; j < array2D.GetLength(1); j++)
                    tree.Append(new GH_Number(array2D[i, j]), path);

                path = path.Increment(0);
            }

            return tree;
        }

        /// <summary>
        /// ToGHStructure.
        /// </summary>
        /// <param name="array2D"></param>
        /// <returns></returns>
        public static GH_Structure<GH_Integer> ToGHStructure(this int[,] array2D)
        {
            GH_Structure<GH_Integer> tree = new GH_Structure<GH_Integer>();
            // Row i becomes branch {i}, with the same numbering rule as the double overload.
            GH_Path path = new GH_Path(0);
            for (int i = 0; i < array2D.GetLength(0); i++)
            {
                for (int j = 0; j < array2D.GetLength(1); j++)
                    tree.Append(new GH_Integer(array2D[i, j]), path);

                path = path.Increment(0);
            }

            return tree;
        }

        /// <summary>
        /// ToGHStructure.
        /// </summary>
        /// <param name="jagged_array"></param>
        /// <returns></returns>
        public static GH_Structure<GH_ObjectWrapper> ToGHStructure<T>(this T[][] jagged_array)
        {
            GH_Structure<GH_ObjectWrapper> tree = new GH_Structure<GH_ObjectWrapper>();
            // Inner array i becomes branch {i}. A null inner array throws.
            GH_Path path = new GH_Path(0);
            for (int i = 0; i < jagged_array.Length; i++)
            {
                for (int j = 0; j < jagged_array[i].Length; j++)
                    tree.Append(new GH_ObjectWrapper(jagged_array[i][j]), path);

                path = path.Increment(0);
            }

            return tree;
        }

        /// <summary>
        /// ToGHStructure.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <returns></returns>
        public static GH_Structure<GH_ObjectWrapper> ToGHStructure<T>(this IEnumerable<IEnumerable<T>> collection)
        {
            GH_Structure<GH_ObjectWrapper> tree = new GH_Structure<GH_ObjectWrapper>();
            GH_Path path = new GH_Path(0);
            // Each inner sequence becomes a branch, numbered by enumeration order.
            foreach (IEnumerable<T> subcollection in collection)
            {
                foreach (T x in subcollection)
                    tree.Append(new GH_ObjectWrapper(x), path);

                path = path.Increment(0);
            }

            return tree;
        }



        /// <summary>
        /// ToDataTree.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="array2D"></param>
        /// <returns></returns>
        public static DataTree<GH_ObjectWrapper> ToDataTree<T>(this T[,] array2D)
        {
            DataTree<GH_ObjectWrapper> tree = new DataTree<GH_ObjectWrapper>();
            // Row i becomes branch {i}, each holding GetLength(1) wrapped items.
            GH_Path path = new GH_Path(0);
            for (int i = 0; i < array2D.GetLength(0); i++)
            {
                for (int j = 0; j < array2D.GetLength(1); j++)
                    tree.Add(new GH_ObjectWrapper(array2D[i, j]), path);

                path = path.Increment(0);
            }

            return tree;
        }

        /// <summary>
        /// ToDataTree.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jagged_array"></param>
        /// <returns></returns>
        public static DataTree<GH_ObjectWrapper> ToDataTree<T>(this T[][] jagged_array)
        {
            DataTree<GH_ObjectWrapper> tree = new DataTree<GH_ObjectWrapper>();
            GH_Path path = new GH_Path(0);
            // Inner array i becomes branch {i}.
            for (int i = 0; i < jagged_array.Length; i++)
            {
                for (int j = 0; j < jagged_array[i].Length; j++)
                    tree.Add(new GH_ObjectWrapper(jagged_array[i][j]), path);

                path = path.Increment(0);
            }

            return tree;
        }

        /// <summary>
        /// ToDataTree.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <returns></returns>
        public static DataTree<GH_ObjectWrapper> ToDataTree<T>(this IEnumerable<IEnumerable<T>> collection)
        {
            DataTree<GH_ObjectWrapper> tree = new DataTree<GH_ObjectWrapper>();
            GH_Path path = new GH_Path(0);
            // Each inner sequence becomes a branch, numbered by enumeration order.
            foreach (IEnumerable<T> subcollection in collection)
            {
                foreach (T x in subcollection)
                    tree.Add(new GH_ObjectWrapper(x), path);

                path = path.Increment(0);
            }

            return tree;
        }



        /// <summary>
        /// ToDataTree.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <returns></returns>
        public static DataTree<GH_ObjectWrapper> ToDataTree<T, U>(this Dictionary<T, IEnumerable<U>> collection)
        {
            // The keys are dropped, and each value becomes one branch in dictionary enumeration
            // order.
            return ToDataTree(collection.Values);
        }

        /// <summary>
        /// ToDataTree.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <returns></returns>
        public static DataTree<GH_ObjectWrapper> ToDataTree<T, U>(this Dictionary<T, List<U>> collection)
        {
            // Casts each List value to IEnumerable so that the Dictionary<T, IEnumerable<U>>
            // overload can be reused.
            return ToDataTree(collection.Cast<T, List<U>, IEnumerable<U>>());
        }

        /// <summary>
        /// ToDataTree.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <returns></returns>
        public static DataTree<GH_ObjectWrapper> ToDataTree<T, U>(this Dictionary<T, U> collection)
        {
            DataTree<GH_ObjectWrapper> tree = new DataTree<GH_ObjectWrapper>();
            GH_Path path = new GH_Path(0);
            // Each entry becomes a two-item branch holding the key then the value, with branches
            // in the dictionary's enumeration order.
            foreach (KeyValuePair<T, U> kvp in collection)
            {
                tree.Add(new GH_ObjectWrapper(kvp.Key), path);
                tree.Add(new GH_ObjectWrapper(kvp.Value), path);
                path = path.Increment(0);
            }

            return tree;
        }

        /// <summary>
        /// ToDataTree.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="lists"></param>
        /// <returns></returns>
        public static DataTree<GH_ObjectWrapper> ToDataTree<T, U>(this Tuple<IEnumerable<T>, IEnumerable<U>> lists)
        {
            DataTree<GH_ObjectWrapper> tree = new DataTree<GH_ObjectWrapper>();
            GH_Path path = new GH_Path(0);
            // Item1 sets the number of pairs. Item2 must hold at least that many items, or
            // ElementAt throws. ElementAt re-enumerates a sequence that is not a list, so a long
            // input costs quadratic time.
            for (int i = 0, length = lists.Item1.Count(); i < length; i++)
            {
                tree.Add(new GH_ObjectWrapper(lists.Item1.ElementAt(i)), path);
                tree.Add(new GH_ObjectWrapper(lists.Item2.ElementAt(i)), path);
                path = path.Increment(0);
            }

            return tree;
        }

        /// <summary>
        /// ToDataTree.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTree<GH_ObjectWrapper> ToDataTree<T, U>(this IEnumerable<Tuple<T, U>> list)
        {
            DataTree<GH_ObjectWrapper> tree = new DataTree<GH_ObjectWrapper>();
            GH_Path path = new GH_Path(0);
            // Each pair becomes a two-item branch {i} holding Item1 then Item2.
            foreach (Tuple<T, U> t in list)
            {
                tree.Add(new GH_ObjectWrapper(t.Item1), path);
                tree.Add(new GH_ObjectWrapper(t.Item2), path);
                path = path.Increment(0);
            }

            return tree;
        }



        /// <summary>
        /// ToDataTree.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tree_node"></param>
        /// <returns></returns>
        public static DataTree<GH_ObjectWrapper> ToDataTree<T>(this TreeNode<T> tree_node)
        {
            GH_Path path = new GH_Path(0);
            DataTree<GH_ObjectWrapper> tree = new DataTree<GH_ObjectWrapper>();

            tree_node.ToDataTreeRecursive(ref tree, path, 0);

            return tree;
        }
        /// <summary>
        /// Writes this node's data at GH_path, then gives its children paths one element deeper.
        /// Example: root at {0}, children at {0;0}, {0;1}, and the first grandchild under {0;1} at
        /// {0;1;0}. The level argument is the index of the element that each sibling step
        /// increments.
        /// </summary>
        private static void ToDataTreeRecursive<T>(this TreeNode<T> tree_node, ref DataTree<GH_ObjectWrapper> GH_tree, GH_Path GH_path, int level)
        {
            GH_tree.Add(new GH_ObjectWrapper(tree_node.Data), GH_path);
            // The first child gets the parent path with a 0 appended; the data item stays on the
            // parent path.
            GH_path = GH_path.AppendElement(0);
            foreach (TreeNode<T> child in tree_node.GetChildren())
            {
                child.ToDataTreeRecursive(ref GH_tree, GH_path, level + 1);
                // Increments only the element at depth level + 1, so siblings differ in their last
                // element and keep their shared prefix. The path is a struct copied into each
                // call, so a child's own descent never shifts its parent's counter.
                GH_path = GH_path.Increment(level + 1);
            }
        }
    }
}
