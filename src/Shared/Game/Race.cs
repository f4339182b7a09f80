/*
 * Declares a type that holds no data and has no behaviour.
 */
namespace DalreLor.Shared.Game
{
    public class Race
    {
    }
}
