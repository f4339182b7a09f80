/*
 * Holds a diplomacy proposition's message, its outcome and an optional resulting state, and lists
 * the diplomacy states.
 */
namespace DalreLor.Shared.Game
{
    public struct DiplomacyPropositionResult
    {
        public string message;
        public bool result;
        public DiplomacyTypeEnum? diplomacyResult;
    };

    public enum DiplomacyTypeEnum
    {
        None,
        Unknown,
        Friend,
        Ally,
        War
    }
}
