namespace DalreLor.Shared.Game
{
    /// <summary>
    /// The age a player's civilisation has reached; a new one is in the Ancien age.
    /// </summary>
    public class CivilizationAge
    {
        public CivilizationAgeEnum age;
    }
}
