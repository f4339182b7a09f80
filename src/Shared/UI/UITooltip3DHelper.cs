using System;
using UnityEngine;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// An advisor's tip pointing at a position of the 3D world.
    /// </summary>
    public class UITooltip3DHelper : MonoBehaviour
    {
        public void Show(string advisorSprite, string eventSprite, Vector3 position)
        {
            throw new NotImplementedException("#11");
        }
    }
}
