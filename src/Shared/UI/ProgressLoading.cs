using System;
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

        public void SetPercent(int percent, string message)
        {
            throw new NotImplementedException("#7");
        }

        public void Show(int percent, string message)
        {
            throw new NotImplementedException("#7");
        }
    }
}
