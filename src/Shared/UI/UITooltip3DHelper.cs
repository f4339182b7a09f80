using System.Collections;
using UnityEngine;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// An advisor's tip pointing at a position of the 3D world.
    /// </summary>
    public class UITooltip3DHelper : MonoBehaviour
    {
        /// <summary>
        /// Seconds the tip stays on screen.
        /// </summary>
        public float timeToDisplay;

        public void Show(string advisorSprite, string eventSprite, Vector3 position)
        {
            transform.position = position;
            gameObject.SetActive(true);
            StopAllCoroutines();
            StartCoroutine(Hide());
        }

        private IEnumerator Hide()
        {
            yield return new WaitForSeconds(timeToDisplay);
            gameObject.SetActive(false);
        }
    }
}
