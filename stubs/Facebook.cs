// Stand-in for the Facebook SDK for Unity (FB, FBResult, Facebook, Facebook.MiniJSON), a sign-in service
// that is not rebuilt: Login succeeds as a local user unless a test makes it fail; API keeps the score
// posted to "/me/scores/" and answers "<AppId>/scores" with it; Feed logs the post and calls back
// without error. MiniJSON hands on to Newtonsoft.Json.
using System.Collections.Generic;
using System.Linq;
using Facebook;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook
{
    public delegate void FacebookDelegate(FBResult result);

    public enum HttpMethod
    {
        GET,
        POST,
    }
}

namespace Facebook.MiniJSON
{
    /// <summary>Objects as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;, integers as long.</summary>
    public static class Json
    {
        public static object Deserialize(string json) { return Convert(JToken.Parse(json)); }

        static object Convert(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object: return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JTokenType.Array: return token.Select(Convert).ToList();
                case JTokenType.Integer: return token.Value<long>();
                case JTokenType.Float: return token.Value<double>();
                case JTokenType.Null: return null;
                default: return ((JValue)token).Value;
            }
        }
    }
}

public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Error { get; private set; }
    public string Text { get; private set; }
}

public sealed class FB
{
    const string localUser = "LOCAL PILOT";

    /// <summary>For the tests: Login answers with an error.</summary>
    public static bool loginFails;

    static long? postedScore;

    static FB()
    {
        Engine.SceneCleared += () =>
        {
            IsLoggedIn = false;
            loginFails = false;
            postedScore = null;
        };
    }

    public static bool IsLoggedIn { get; private set; }
    public static string AccessToken { get { return IsLoggedIn ? "local-access-token" : string.Empty; } }
    /// <summary>
    /// A fixed value, unlike the SDK, which reads the app id from the app's settings.
    /// </summary>
    public static string AppId { get { return "100000000000001"; } }
    public static string UserId { get { return IsLoggedIn ? "1" : string.Empty; } }

    public static void Login(string scope, FacebookDelegate callback)
    {
        // Login finishes within the call and runs the callback before returning, unlike the SDK,
        // which shows a login dialog and answers later; the scope is ignored.
        IsLoggedIn = !loginFails;
        if (callback != null)
            callback(loginFails ? new FBResult(string.Empty, "Login failed") : new FBResult("{\"user_id\":\"1\"}"));
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData)
    {
        FBResult result;
        if (!IsLoggedIn)
            result = new FBResult(string.Empty, "Not logged in");
        else if (method == HttpMethod.POST && query == "/me/scores/")
        {
            postedScore = long.Parse(formData["score"]);
            result = new FBResult("true");
        }
        else if (method == HttpMethod.GET && query == AppId + "/scores")
        {
            var data = new JArray();
            if (postedScore.HasValue)
                data.Add(new JObject { { "user", new JObject { { "name", localUser } } }, { "score", postedScore.Value } });
            result = new FBResult(new JObject { { "data", data } }.ToString());
        }
        else
            result = new FBResult(string.Empty, "Unknown request " + method + " " + query);
        if (callback != null)
            callback(result);
    }

    public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture,
        string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
    {
        // Unlike the SDK, no share dialog opens and nothing is posted; only four of the arguments
        // are logged.
        Debug.Log(string.Format("Facebook feed: {0} | {1} | {2} | {3}", linkName, linkCaption, link, picture));
        if (callback != null)
            callback(new FBResult("{\"id\":\"1_1\"}"));
    }
}
