using System;

namespace DalreLor.Shared.Net
{
    /// <summary>
    /// The party client that the main menu starts once the server is up.
    /// </summary>
    public class MyCivClient
    {
        /// <summary>
        /// Connects to the party server and introduces the player.
        /// </summary>
        public void StartClient(string playerName, string deviceId)
        {
            throw new NotImplementedException("#5");
        }
    }
}
