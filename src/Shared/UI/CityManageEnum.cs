/*
 * Six city management focuses numbered 0 to 5, with Gold last, after Custom.
 */
namespace DalreLor.Shared.UI
{
    public enum CityManageEnum
    {
        Expansion,
        Production,
        Science,
        Balanced,
        Custom,
        Gold
    }
}
