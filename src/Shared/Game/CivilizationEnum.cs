/*
 * Lists 22 civilizations. None has an explicit value, so American is 0 and Canadian is 21.
 */
namespace DalreLor.Shared.Game
{
    public enum CivilizationEnum
    {
        American,
        English,
        French,
        German,
        Russian,

        Chinese,
        Egyptian,
        Greek,
        Indian,
        Japanese,
        Portuguese,
        Roman,
        Spanish,
        Turkish,

        Persian,
        Indonesian,
        Austrian,
        Burma,
        Polish,
        Mayan,
        Aztec,
        Canadian
    }		
}
