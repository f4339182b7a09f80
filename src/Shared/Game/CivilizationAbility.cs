/*
 * Holds one civilisation ability and how strong it is.
 */
namespace DalreLor.Shared.Game
{
    public class CivilizationAbility
    {
        public CivilizationAbilityEnum ability;
        /// <summary>
        /// Player.ChooseRandomAbilities adds one per civilisation point spent here.
        /// </summary>
        public int value;
    }
}
