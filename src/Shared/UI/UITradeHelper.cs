using UnityEngine;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The trade panel of the world screen.
    /// </summary>
    public class UITradeHelper : MonoBehaviour
    {
    }
}
