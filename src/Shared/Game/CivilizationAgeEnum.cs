/*
 * Names four civilization ages, from Ancien through Futur.
 */
namespace DalreLor.Shared.Game
{
    public enum CivilizationAgeEnum
    {
        Ancien,
        Medieval,
        Modern,
        Futur,
    }
}
