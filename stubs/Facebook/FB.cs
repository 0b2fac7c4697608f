// Stand-in for the Facebook SDK's Facebook.Unity types src calls (local sign-in, see DESIGN.md).
using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// In this stub, login state and user id come from FbService's local file, not from a Facebook
    /// session.
    /// </summary>
    public static class FB
    {
        public static bool IsLoggedIn
        {
            get { return FbService.instance.IsLoggedIn; }
        }
    }

    public class AccessToken
    {
        public string UserId { get; private set; }

        public static AccessToken CurrentAccessToken
        {
            get
            {
                string id = FbService.instance.UserID;
                return id == null ? null : new AccessToken { UserId = id };
            }
        }
    }

    public interface IGraphResult
    {
        string RawResult { get; }
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IAppRequestResult
    {
        string RawResult { get; }
        string Error { get; }
    }

    internal class FbResult : IGraphResult, IAppRequestResult
    {
        public string RawResult { get; set; }
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
    }
}
