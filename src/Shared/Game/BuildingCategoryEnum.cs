/*
 * Groups buildings into six categories, from Health through Manufactory.
 */
using DalreLor.Shared.Game;

namespace DalreLor.Shared.Game
{
    public enum BuildingCategoryEnum
    {
        Health,
        Cultural,
        Military,
        Marketing,
        Research,
        Manufactory
    }
}
