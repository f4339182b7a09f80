using UnityEngine;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// One player's entry in the players panel.
    /// </summary>
    public class UIPlayerInfoHelper : MonoBehaviour
    {
    }
}
