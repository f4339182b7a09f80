/*
 * Names six technology categories, from Health to Expansion.
 */
namespace DalreLor.Shared.Game
{
    public enum TechnologyCategoryEnum
    {
        Health,
        Army,
        Money,
        Culture,
        Search,
        Expansion,
    }
}
