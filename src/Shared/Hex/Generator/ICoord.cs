/*
 * A single read-only Point coordinate exposed by implementing types.
 */
using DalreLor.Shared.Geom;

namespace DalreLor.Shared.Hex.Generator {
    public interface ICoord
    {
        Point coord { get; }
    }
}
