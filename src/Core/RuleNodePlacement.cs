using System.Collections.Generic;

namespace Libra.Core
{
    /// <summary>
    /// A collection of routines that places a node/forces node in graph/polygon
    /// </summary>
    internal static class RuleNodePlacement
    {


        public class ForceComparer : IComparer<Force>
        {
            /// <summary>
            /// Orders forces by Id alone, so different forces with equal Ids compare as equal.
            /// </summary>
            public int Compare(Force x, Force y)
            {
                if (x.Id < y.Id)
                    return -1;
                if (x.Id > y.Id)
                    return 1;
                return 0;
            }
        }
    }
}
