/*
 * Carries one combat's outcome: the damage and bonus for each side, lists of modifier strings, and
 * a result. A default CombatInfo has both lists null.
 */
using System.Collections.Generic;

namespace DalreLor.Shared.Game
{
    public struct CombatInfo
    {
        public int damageToAttacker;
        public int damageToDefender;
        public List<string> attackerModifier;
        public List<string> defenderModifier;
        public CombatResultTypeEnum result;
        public int bonusToAttacker;
        public int bonusToDefender;
    }
}
