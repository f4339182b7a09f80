/*
 * Lists the races, and Human is the only member.
 */
namespace DalreLor.Shared.Game
{
    public enum RaceTypeEnum
    {
        Human
    }
}
