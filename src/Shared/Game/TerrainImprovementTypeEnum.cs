/*
 * Names terrain improvements, with None at 0, from farms and mines to roads, railroads, pastures
 * and oil wells.
 */
namespace DalreLor.Shared.Game
{
    public enum TerrainImprovementTypeEnum
    {
        None,
        Farm,
        Fort,
        Lumber_Mill,
        Mine,
        Trading_Post,
        Roads,
        Railroads,

        Camp,
        Fishing_Boats,
        Offshore_Platform,
        Oil_well,
        Pasture,
        Plantation,
        Quarry,
    }
}
