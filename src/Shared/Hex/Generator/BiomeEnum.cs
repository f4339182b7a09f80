/*
 * Sixteen biome kinds numbered 0 to 15 in declaration order, with Ocean as the default value.
 */
namespace DalreLor.Shared.Hex.Generator
{
    public enum BiomeEnum
    {
        Ocean,
        Marsh,
        Ice,
        Lake,
        Mountain,
        Hill,
        Plain,
        Grassland,
        Forest,
        Jungle,
        Desert,
        Tundra,
        Coast,
        OceanDeep,
        Sea,
        ThemeLake
    }
}
