/*
 * Tells whether a player is Human, IA or Barbarian controlled.
 */
namespace DalreLor.Shared.Game
{
    public enum PlayerControlEnum
    {
        Human,
        IA,
        Barbarian
    }
}
