using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel.Data;

using GalapagosComponents;
using System.Runtime;

using Rhino.DocObjects;
using System.Linq;

namespace Libra.Core
{
    /// <summary>
    /// Graph of the form diagram built from bars and forces. Endpoints within
    /// CompGeometry.Tolerance merge into one vertex, and cycles are found by depth-first search.
    /// </summary>
    public class Graph
    {
        //Based on: https://stackoverflow.com/questions/261573/best-algorithm-for-detecting-cycles-in-a-directed-graph

        public List<int>[] cycles;

        public int cyclenumber = 0;


        public Graph(Bar[] bars, Force[] forces)
        {


            //Creates Lists of all the "nodes" which are unique points in coordinates
            //And give each of these elements an index


            List<object> Feedin = new List<object>();
            Feedin.AddRange(bars);
            Feedin.AddRange(forces);

            Vertices = new List<Point3d>();

            List<Curve> edgeCurves = new List<Curve>();

            // Store in indices the index of the vertex the bars start and end at. 
            int[,] indices = new int[2, bars.Length + forces.Length];

            int counter = 0;

            foreach (Object O in Feedin)

            {
                bool foundA = false;
                bool foundB = false;

                int indexA, indexB;

                Point3d a = new Point3d();
                Point3d b = new Point3d();
                if (O.GetType() == typeof(Bar))
                {
                    Bar b1 = (Bar)O;
                    a = b1.Form_a.Coord;
                    b = b1.Form_b.Coord;
                }
                else if (O.GetType() == typeof(Force))
                {
                    Force f1 = (Force)O;

                    // A pushing force ends at its anchor and a pulling force starts there, so the
                    // anchor is always one endpoint. The segment length is Magnitude times
                    // Direction.
                    if (f1.IsPushing)
                    {
                        b = f1.Anchor.Coord;
                        a = b - f1.Direction * f1.Magnitude;

                    }
                    else
                    {
                        a = f1.Anchor.Coord;
                        b = a + f1.Direction * f1.Magnitude;
                    }
                    // Exact comparison against existing vertices: a force whose two ends are both
                    // new is left out of the graph.
                    if (!Vertices.Contains(a) && !Vertices.Contains(b))
                    {
                        //In GalapagosComponents Cycle Diagram, the default behaviour of a force when apparently disconnected 
                        //from the rest is not to draw it as an independent branch, but to ignore it.
                        continue;
                    }
                }



                // Linear search with a tolerance: a point within CompGeometry.Tolerance of an
                // existing vertex reuses that vertex's index.
                for (int i = 0; i < Vertices.Count; i++)
                {
                    if (foundA && foundB)
                    {
                        break;
                    }
                    if (!foundA && a.DistanceTo(Vertices[i]) < CompGeometry.Tolerance)
                    {
                        indexA = i;
                        indices[0, counter] = indexA;
                        foundA = true;
                    }
                    if (!foundB && b.DistanceTo(Vertices[i]) < CompGeometry.Tolerance)
                    {
                        indexB = i;
                        indices[1, counter] = indexB;
                        foundB = true;
                    }
                }



                // Unmatched endpoints become new vertices, so a zero-length segment adds its point
                // only once when both ends match the same new vertex.
                if (!foundA)
                {
                    Vertices.Add(a);
                    indexA = Vertices.Count - 1;
                    indices[0, counter] = indexA;
                }
                if (!foundB)
                {
                    Vertices.Add(b);
                    indexB = Vertices.Count - 1;
                    indices[1, counter] = indexB;
                }

                edgeCurves.Add(new LineCurve(a, b));
                counter++;
            }
            //indices = Edges
            int n = indices.GetLength(1);
            // The first column that is 0,0 marks the end of the filled edges; every later column
            // is dropped as well.
            for (int i = 0; i < indices.GetLength(1); i++)
            {
                if (indices[0, i] == 0 && indices[1, i] == 0)
                {
                    n = i;
                    break;
                }
            }

            GraphArray = new int[2, n];

            for (int i = 0; i < n; i++)
            {
                int indA = indices[0, i];
                int indB = indices[1, i];

                // Each edge is stored with the lower vertex index first.
                if (indA < indB)
                {
                    GraphArray[0, i] = indA;
                    GraphArray[1, i] = indB;
                }
                else
                {
                    GraphArray[0, i] = indB;
                    GraphArray[1, i] = indA;
                }
            }



            //The AdjacencyList which is looped through
            Edges = edgeCurves.ToArray();

            AdjacencyList = new AdjacencyList(Vertices.Count, GraphArray);


        }

        //Properties
        public int [,] GraphArray { get; }
        public AdjacencyList AdjacencyList { get; }
        public Curve[] Edges { get; }
        public List<Point3d> Vertices { get; }


        //Methods
        internal DataTree<int> ShowGraphArrayIntegerConnectivity()
        {
            DataTree<int> output = new DataTree<int>();

            for (int i = 0; i < GraphArray.GetLength(1); i++)
            {
                GH_Path path = new GH_Path(i);

                output.Add(GraphArray[0, i], path);
                output.Add(GraphArray[1, i], path);
            }

            return output;

        }

        internal List<List<int>> GetAllGraphCycles()
        {
            // Arrays are indexed by vertex and cycle number. Each edge adds at most two vertices
            // and one cycle, so (edges + 1) squared slots hold them: 3 edges give 16.
            int count = Convert.ToInt32(Math.Pow(Edges.Length + 1, 2));
            cyclenumber = 0;

            // Colour 1 means the vertex is on the current DFS path, and reaching such a vertex
            // closes a cycle.
            int[] color = new int[count]; //Is either: 1) not visited(0) 2) still subordinate to calling stack(1) 3) discovered(2)
            int[] mark = new int[count];
            int[] par = new int[count];


            // Store the numbers of cycle
            cycles = new List<int>[count];

            for (int i = 0; i < count; i++)
            {
                cycles[i] = new List<int>();
            }


            // Call DFS to mark the cycles
            DFS_cycle(1, 0, color, mark, par);


            // Function to print the cycles 
            return GetCycles(Vertices.Count, mark);

        }

        /// <summary>
        /// DFS from u with parent p. When it reaches a vertex already on the path, it walks par
        /// back to u, tagging each vertex with the current cycle number.
        /// </summary>
        private void DFS_cycle(int u, int p, int[] color, int[] mark, int[] par)
        {

            // Already (completely) visited vertex.
            if (color[u] == 2) return;

            // If u is already colored then a cycle is found, so  
            // if p is already visited then it forms a cycle.
            if (color[u] == 1)
            {

                // Store the number of current cycle

                cyclenumber++;
                int cur_edgeIndex = p;
                mark[cur_edgeIndex] = cyclenumber;


                // backtrack the vertex which are
                // in current cycle thats found
                while (cur_edgeIndex != u)
                {

                    cur_edgeIndex = par[cur_edgeIndex];
                    mark[cur_edgeIndex] = cyclenumber;

                }

                return;
            }
            // pseudo visited u
            par[u] = p;

            // start visit u
            color[u] = 1;

            // Visit all neighbours of u

            foreach (int t in AdjacencyList.Vertices[u])
            {
                // Skipping the parent keeps a single undirected edge from counting as a cycle of
                // two.
                if (t == par[u])
                    continue;

                DFS_cycle(t, u, color, mark, par);
            }

            //End visit `u`
            color[u] = 2;
        }

        // This function collects all the vertices in cycles and fixes the order of the edgecycle
        private List<List<int>> GetCycles(int edges, int[] mark)
        {
            List<List<int>> Cycs;

            // Vertex indices are read from 0 up to the vertex count.
            for (int i = 0; i < edges; i++)
            {
                if (mark[i] == 0)
                    continue;


                // A vertex keeps only its last cycle number, so a vertex shared by two cycles is
                // listed in just one of them.
                cycles[mark[i]].Add(i);

            }

            int counter = 1;

            Cycs = new List<List<int>>();
            while (counter <= cyclenumber)
            {
                if (cycles[counter].Count == 0)
                {
                    //If there are no edges in the cycle, don't process it
                    counter++;
                    continue;
                }
                List<int> indices = fixNodeCycle(cycles[counter]);

                Cycs.Add(indices);

                counter++;
            }
            return Cycs;
        }

        /// <summary>
        /// Orders a cycle's vertices by walking from the first vertex to any adjacent unvisited
        /// member until none are left.
        /// </summary>
        private List<int> fixNodeCycle(List<int> cycleIndices)
        {
            //This finds the nodes in a cycle and the order in which they go. 
            //They are unsorted pre-algorithm and whilst the faces do work if everything happens CCW or CW,
            //They do NOT work if a cycle is both CCW and CW.
            List<int> A = new List<int>();
            int n0 = cycleIndices[0];
            List<int> V = new List<int>();
            for (int i = 1; i < cycleIndices.Count; i++)
            {
                V.Add(cycleIndices[i]);
            }

            // If no neighbour of n0 is still in V, the walk stops there.
            while (V.Count > 0)
            {
                int left = V.Count;
                //Find anything connected to n0:
                List<int> t0 = AdjacencyList.Vertices[n0];

                //Find which one is in V
                for (int i = 0; i < t0.Count; i++)
                {
                    if (V.Contains(t0[i]))
                    {
                        //OK found it
                        A.Add(n0);
                        n0 = t0[i];

                        V.Remove(t0[i]);
                        break;
                    }
                }
                if (V.Count == left) break;
            }
            // The last vertex reached is appended once; the first is not repeated to close the
            // cycle.
            A.Add(n0);
            return A;
        }

        public override string ToString()
        {
            return String.Format("Vertices: {1},{0}" + "Edges: {2}", Environment.NewLine, Vertices.Count, Edges.Length);
        }
    }
}
