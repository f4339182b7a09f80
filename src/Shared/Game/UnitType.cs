namespace DalreLor.Shared.Game
{
    public class UnitType
    {
    }
}
