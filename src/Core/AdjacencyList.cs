/*
 * Builds undirected adjacency data from an edge table and turns it into Grasshopper trees and
 * Rhino matrices. The constructor reads a 2-by-E array whose column i holds the two end vertices
 * of edge i. From it, it fills two per-vertex lists: neighbouring vertices and incident edge
 * indices. The display and matrix methods only read those lists, so they reflect whatever the
 * lists hold when called, including edits made through the public setters.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using GalapagosComponents;

namespace Libra.Core
{
    public class AdjacencyList
    {
        /// <summary>
        /// Every vertex index in graphArray must lie in 0..numberOfVertices-1, or the lists are
        /// indexed out of range. Each edge is recorded at both ends. With 3 vertices and columns
        /// (0,1),(1,2), Vertices[1] becomes [0,2] and Edges[1] becomes [0,1]. A column (2,2) would
        /// add 2 to Vertices[2] twice.
        /// </summary>
        public AdjacencyList(int numberOfVertices, int[,] graphArray)
        {
            numberOfNodes = numberOfVertices;
            numberOfEdges = graphArray.GetLength(1);

            Vertices = new List<int>[numberOfNodes];
            Edges = new List<int>[numberOfNodes];

            //Graph creation

            for (int i = 0; i < Vertices.Length; i++)
            {
                Vertices[i] = new List<int>();
                Edges[i] = new List<int>();
            }
            for (int i = 0; i < graphArray.GetLength(1); i++)
            {
                int a = graphArray[0, i];
                int b = graphArray[1, i];

                Vertices[a].Add(b);
                Vertices[b].Add(a);

                Edges[a].Add(i);
                Edges[b].Add(i);
            }
        }

        //Properties
        public List<int>[] Vertices { get; set; } //Main storage
        public List<int>[] Edges { get; set; } //Main storage

        public int numberOfNodes { get; }
        public int numberOfEdges { get; }

        // Methods
        public DataTree<int> ShowGraphPointToPointConnectivity()
        {
            DataTree<int> output = new DataTree<int>();

            for (int i = 0; i < Vertices.Length; i++)
            {
                List<int> connections = new List<int>();
                GH_Path path = new GH_Path(i);

                if (Vertices[i] != null)
                {
                    foreach (int connect in Vertices[i])
                    {
                        connections.Add(connect);
                    }
                }

                connections.Sort();
                output.AddRange(connections, path);

            }

            return output;
        }

        /// <summary>
        /// Repeated neighbours collapse to a single 1, so the matrix shows whether two vertices are
        /// joined, not how many edges join them.
        /// </summary>
        public Matrix AdjacencyMatrix()
        {
            int n = Vertices.Length;
            Matrix m = new Matrix(n, n);

            //Zero out the matrix
            m.Zero();

            for (int i = 0; i < n; i++)
            {
                List<int> indices = Vertices[i];
                for (int j = 0; j < indices.Count; j++)
                {
                    m[i, indices[j]] = 1;
                }
            }

            return m;
        }

        /// <summary>
        /// Rows are vertices and columns are edge indices. Each column gets a 1 at both of its end
        /// vertices, or a single 1 for an edge whose two ends coincide.
        /// </summary>
        public Matrix IncidencyMatrix()
        {
            Matrix result = new Matrix(numberOfNodes, numberOfEdges);
            result.Zero();

            for (int i = 0; i < numberOfNodes; i++)
            {
                List<int> indices = Edges[i];
                for (int j = 0; j < indices.Count; j++)
                {
                    result[i, indices[j]] = 1;
                }
            }

            return result;
        }
    }
}
