/*
 * Grades combat results: None at 0, then Balance, three victory levels and three defeat levels.
 */
namespace DalreLor.Shared.Game
{
    public enum CombatResultTypeEnum
    {
        None,
        Balance,
        LowVictory,
        HighVictory,
        CompleteVictory,
        LowDefeat,
        HighDefeat,
        CompleteDefeat
    }
}
