using System.Net.Sockets;
using System.Threading;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.Net
{
    /// <summary>
    /// One connection to the party server: its socket, the thread reading it and the player it
    /// stands for.
    /// </summary>
    public class ClientData
    {
        public Socket socket;
        public Thread thread;
        public Player player;
    }
}
