/*
 * Names where a file is stored: locally or in one of two cloud services.
 */
namespace DalreLor.Shared.Game
{
    public enum FilePlaceEnum
    {
        Local,
        DropBox,
        OneDrive,
    }
}
