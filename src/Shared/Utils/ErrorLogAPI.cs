using System;

namespace DalreLor.Shared.Utils
{
    /// <summary>
    /// The error report that Global.CallMyCivAPIErrorLog posts, as JSON, to the error-log web API.
    /// </summary>
    [Serializable]
    public class ErrorLogAPI
    {
        public string message;
        public string stackTrace;
        public string gameVersion;
        public string deviceId;
        public string platform;
        public string date;
    }
}
