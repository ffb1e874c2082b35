/*
 * HTTP client for the game's web API, built from a single persistent component. Post sends raw
 * bytes and returns the body text, while Get deserializes the JSON body into the requested type.
 * Each request runs as a coroutine that polls the WWW object every frame until done or timed out,
 * then calls exactly one callback and disposes the request. Both callbacks are optional.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class WebAPIClient : MonoBehaviour
{
    private static WebAPIClient mInstance = null;

    /// <summary>
    /// Timeout in seconds for each request.
    /// </summary>
    public int timeout = 5;

    /// <summary>
    /// Prefers a component already in the scene and creates one only if none exists. Either way it
    /// is kept across scene loads.
    /// </summary>
    public static WebAPIClient Instance
    {
        get
        {
            if (!mInstance)
            {
                mInstance = FindObjectOfType<WebAPIClient>();

                if (!mInstance)
                {
                    mInstance = new GameObject("WebAPIClient").AddComponent<WebAPIClient>();
                }

                DontDestroyOnLoad(mInstance.gameObject);
            }

            return mInstance;
        }
    }

    /// <summary>
    /// Rebuilt on every access from the game's current server host, on a fixed port and path, so a
    /// host change applies to the next request.
    /// </summary>
    public string apiUrl { get { return string.Format("http://{0}:43963/api/", Game.Instance.serverUrl); } }

    void Awake()
    {
        // A second copy destroys its own GameObject, so only the first instance handles requests.
        if (mInstance && mInstance != this)
        {
            Destroy(gameObject);
            return;
        }

        mInstance = this;
        DontDestroyOnLoad(mInstance.gameObject);
    }

    private IEnumerator PostData(byte[] data, string route, Action<string> onSuccess = null, Action<string> onFailure = null)
    {
        var headers = new Dictionary<string, string>();
        WWW www = new WWW(apiUrl + route, data, headers);

        // Measured in Time.time, which is scaled game time. A request started at 10.0 with timeout
        // 5 fails on the first frame after 15.0.
        float timeoutTime = Time.time + timeout;

        while (!www.isDone)
        {
            if (Time.time > timeoutTime)
            {
                Logger.LogError("Route: " + apiUrl + route + "\nError: The request timed out.");

                if (onFailure != null)
                {
                    onFailure("The request timed out.");
                }

                DisposeWWW(www);
                yield break;
            }

            yield return null;
        }

        // A null error means the request succeeded, and the raw body text goes to onSuccess.
        if (www.error == null)
        {
            if (onSuccess != null)
            {
                onSuccess(www.text);
            }
        }
        else {
            Logger.LogError("Route: " + apiUrl + route + "\nError: " + www.error);

            if (onFailure != null)
            {
                onFailure(www.error);
            }
        }

        DisposeWWW(www);
    }

    private IEnumerator GetData<T>(string route, Action<T> onSuccess = null, Action<string> onFailure = null)
    {
        WWW www = new WWW(apiUrl + route);

        float timeoutTime = Time.time + timeout;

        while (!www.isDone)
        {
            if (Time.time > timeoutTime)
            {
                Logger.LogError("Route: " + apiUrl + route + "\nError: The request timed out.");

                if (onFailure != null)
                {
                    onFailure("The request timed out.");
                }

                DisposeWWW(www);
                yield break;
            }

            yield return null;
        }

        if (www.error == null)
        {
            if (onSuccess != null)
            {
                // The body is parsed only when someone will receive the result.
                T response = JsonConvert.DeserializeObject<T>(www.text);
                onSuccess(response);
            }
        }
        else {
            Logger.LogError("Route: " + apiUrl + route + "\nError: " + www.error);

            if (onFailure != null)
            {
                onFailure(www.error);
            }
        }

        DisposeWWW(www);
    }

    private void DisposeWWW(WWW www)
    {
        www.Dispose();
    }

    /// <summary>
    /// The coroutine runs on this component, so destroying it ends any request in flight.
    /// </summary>
    public void Post(byte[] data, string route, Action<string> onSuccess = null, Action<string> onFailure = null)
    {
        StartCoroutine(PostData(data, route, onSuccess, onFailure));
    }

    public void Get<T>(string route, Action<T> onSuccess = null, Action<string> onFailure = null)
    {
        StartCoroutine(GetData<T>(route, onSuccess, onFailure));
    }
}
