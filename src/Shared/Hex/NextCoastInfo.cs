using DalreLor.Shared.Hex.Generator;

namespace DalreLor.Shared.Hex
{
    /// <summary>
    /// One step of a walk round a coastline: the tile reached and the index (0..5) of its coast
    /// edge. The empty one (no center) stands for an index outside 0..5.
    /// </summary>
    public class NextCoastInfo
    {
        public Center center;
        public int coast;

        public NextCoastInfo()
        {
        }

        public NextCoastInfo(Center center, int coast)
        {
            this.center = center;
            this.coast = coast;
        }
    }
}
