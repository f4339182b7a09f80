using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// An advisor's tip on the screen: the advisor's picture and text at a screen position,
    /// with an arrow that can point at a UI element.
    /// </summary>
    public class UITooltip2DHelper : MonoBehaviour
    {
        public Text txtMessage;

        /// <summary>
        /// Shows the tip with its arrow pointing at targetUI.
        /// </summary>
        public void Show(string advisorSprite, string message, AdvisorScreenPosEnum screenPos, TooltipArrow arrow, GameObject targetUI, string eventSprite, float timeToDisplay, bool blockBackground)
        {
            transform.position = targetUI.transform.position;
            Show(advisorSprite, message, screenPos, arrow, eventSprite, timeToDisplay, blockBackground);
        }

        /// <summary>
        /// Shows the tip on its own at the screen position.
        /// </summary>
        public void Show(string advisorSprite, string message, AdvisorScreenPosEnum screenPos, TooltipArrow arrow, string eventSprite, float timeToDisplay, bool blockBackground)
        {
            txtMessage.text = message;
            gameObject.SetActive(true);
            StopAllCoroutines();
            StartCoroutine(Hide(timeToDisplay));
        }

        private IEnumerator Hide(float timeToDisplay)
        {
            yield return new WaitForSeconds(timeToDisplay);
            gameObject.SetActive(false);
        }
    }
}
