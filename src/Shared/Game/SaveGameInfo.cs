namespace DalreLor.Shared.Game
{
    /// <summary>
    /// A saved game as the saved games list shows it: its file and its name (the file's first line).
    /// </summary>
    public class SaveGameInfo
    {
        public string file;
        public string name;
        public FilePlaceEnum filePlace;

        public SaveGameInfo(string file, string name)
        {
            this.file = file;
            this.name = name;
        }
    }
}
