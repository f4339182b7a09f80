using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using UnityEngine;

namespace DalreLor.Shared.Net
{
    /// <summary>
    /// The party client that the main menu starts once the server is up.
    /// </summary>
    public class MyCivClient
    {
        public Socket socket;
        public int port = 43495;

        /// <summary>
        /// Connects to the party server and introduces the player.
        /// </summary>
        public void StartClient(string playerName, string deviceId)
        {
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(IPAddress.Parse(Network.player.ipAddress), port);
            // Each message ends with a NUL byte, as Server.SendData writes them.
            socket.Send(Encoding.UTF8.GetBytes("<C06><Id>" + SecurityElement.Escape(deviceId) + "</Id><Name>" + SecurityElement.Escape(playerName) + "</Name></C06>\0"));
        }
    }
}
