using System;
using System.Collections.Generic;

namespace DalreLor.Shared.Hex.Pathfinding
{
    /// <summary>
    /// A path found by HexPathFinder, from its start to its end.
    /// </summary>
    public class HexPath<T>
    {
        private readonly List<T> _steps;

        public HexPath(List<T> steps)
        {
            _steps = steps;
        }

        /// <summary>
        /// The steps of the path in order, the start first.
        /// </summary>
        public List<T> GetPath()
        {
            return new List<T>(_steps);
        }
    }
}
