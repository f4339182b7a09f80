namespace DalreLor.Shared.Game
{
    /// <summary>
    /// A civilisation's leader, as read from Resources/Leaders.xml.
    /// </summary>
    public class Leader
    {
        public string name;
        public CivilizationEnum race;
    }
}
