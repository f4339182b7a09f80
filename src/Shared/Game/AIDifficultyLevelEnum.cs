/*
 * Ranks AI difficulty from Easy, at 0, up to VeryHard, at 3.
 */
namespace DalreLor.Shared.Game
{
    public enum AIDifficultyLevelEnum
    {
        Easy=0,
        Normal=1,
        Hard=2,
        VeryHard=3,
    }
}
