using System;
using UnityEngine;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// An advisor's tip on the screen: the advisor's picture and text at a screen position,
    /// with an arrow that can point at a UI element.
    /// </summary>
    public class UITooltip2DHelper : MonoBehaviour
    {
        /// <summary>
        /// Shows the tip with its arrow pointing at targetUI.
        /// </summary>
        public void Show(string advisorSprite, string message, AdvisorScreenPosEnum screenPos, TooltipArrow arrow, GameObject targetUI, string eventSprite, float timeToDisplay, bool blockBackground)
        {
            throw new NotImplementedException("#11");
        }

        /// <summary>
        /// Shows the tip on its own at the screen position.
        /// </summary>
        public void Show(string advisorSprite, string message, AdvisorScreenPosEnum screenPos, TooltipArrow arrow, string eventSprite, float timeToDisplay, bool blockBackground)
        {
            throw new NotImplementedException("#11");
        }
    }
}
