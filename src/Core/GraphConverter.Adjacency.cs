using System.Collections.Generic;
using System.Linq;

namespace Libra.Core
{
    public static partial class GraphConverter
    {
        #region Adjacency

        /// <summary>
        /// Two A items are adjacent when they share a B item; no item is listed as its own
        /// neighbour.
        /// </summary>
        public static Dictionary<A, List<A>> ToAdjacencyList_AA<A, B>(this IDictionary<A, IEnumerable<B>> AB_IncidenceList)
        {
            var AA_AdjacencyList = AB_IncidenceList.Merge(AB_IncidenceList.Swap().Cast<B, List<A>, IEnumerable<A>>());
            foreach (var keypair in AA_AdjacencyList) keypair.Value.Remove(keypair.Key);
            return AA_AdjacencyList;
        }

        /// <summary>
        /// Two B items are adjacent when an A item lists both; no item is listed as its own
        /// neighbour.
        /// </summary>
        public static Dictionary<B, List<B>> ToAdjacencyList_BB<A, B>(this IDictionary<A, IEnumerable<B>> AB_IncidenceList)
        {
            var BB_AdjacencyList = AB_IncidenceList.Swap().Cast<B, List<A>, IEnumerable<A>>().Merge(AB_IncidenceList);
            foreach (var keypair in BB_AdjacencyList) keypair.Value.Remove(keypair.Key);
            return BB_AdjacencyList;
        }

        #endregion
    }
}
