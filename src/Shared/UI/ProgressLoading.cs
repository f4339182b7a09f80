using UnityEngine;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The loading progress shown while the world is built; ProgressCompleted is raised when it
    /// reaches its end.
    /// </summary>
    public class ProgressLoading : MonoBehaviour
    {
        public delegate void ProgressCompletedEvent(object sender);

        public event ProgressCompletedEvent ProgressCompleted;

        public int percent;

        /// <summary>
        /// At 100 the progress hides and raises ProgressCompleted.
        /// </summary>
        public void SetPercent(int percent, string message)
        {
            this.percent = percent;
            if (percent >= 100)
            {
                gameObject.SetActive(false);
                ProgressCompleted(this);
            }
        }

        public void Show(int percent, string message)
        {
            gameObject.SetActive(true);
            SetPercent(percent, message);
        }
    }
}
