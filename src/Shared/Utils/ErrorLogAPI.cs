using System;

namespace DalreLor.Shared.Utils
{
    /// <summary>
    /// The error report that Global.CallMyCivAPIErrorLog posts, as JSON, to the error-log web API.
    /// </summary>
    [Serializable]
    public class ErrorLogAPI
    {
    }
}
