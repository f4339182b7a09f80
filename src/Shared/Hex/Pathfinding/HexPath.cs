using System;
using System.Collections.Generic;

namespace DalreLor.Shared.Hex.Pathfinding
{
    /// <summary>
    /// A path found by HexPathFinder, from its start to its end.
    /// </summary>
    public class HexPath<T>
    {
        /// <summary>
        /// The steps of the path in order, the start first.
        /// </summary>
        public List<T> GetPath()
        {
            throw new NotImplementedException("#9");
        }
    }
}
