/*
 * Kinds of diplomacy item, with None at 0 as the default value.
 */
namespace DalreLor.Shared.UI
{ 
    public enum DiplomacyItemType
    {
        None,
        Gold,
        Technology,
        Treaty,
        Resource,
        Unit,
        City,
        OpenBorders
    }
}
