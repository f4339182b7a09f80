using System.Collections.Generic;
using UnityEngine;

namespace DalreLor.Shared.Hex
{
    /// <summary>
    /// A corner of one or more hexes. nextInside goes round its own hex; nextOutside crosses the
    /// gap to the neighbouring hex's vertex.
    /// </summary>
    public class HexVertex
    {
        public Vector3 position;
        public List<HexData> parents = new List<HexData>();
        public HexVertex nextInside;
        public HexVertex nextOutside;

        public HexVertex(Vector3 position, HexData parent)
        {
            this.position = position;
            parents.Add(parent);
        }

        public bool IsEqualTo(HexVertex vertex)
        {
            return position == vertex.position;
        }
    }
}
