using System.Net;

namespace DalreLor.Shared.Net
{
    /// <summary>
    /// The network interface the server listens on.
    /// </summary>
    public class InterfaceInfo
    {
        public IPAddress ipAddress;
    }
}
