/*
 * Names the advisor kinds, with None meaning no advisor.
 */
namespace DalreLor.Shared.Game
{
    public enum AdvisorTypeEnum
    {
        None,
        Domestic,
        Economic,
        Military,
        Scientist,
    }
}
