/*
 * Construction kinds, with Nothing at 0 as the default, then Unit and Building.
 */
namespace DalreLor.Shared.UI
{
    public enum ConstructTypeEnum
    {
        Nothing,
        Unit,
        Building
    }
}
