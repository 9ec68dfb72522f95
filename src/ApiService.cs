using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Sends the game's HTTP requests on coroutines and hands the response text, or the error, to the caller.
/// </summary>
public class ApiService : MonoBehaviour
{
    private static ApiService instance;

    /// <summary>
    /// The one service; created on first use and kept across scenes
    /// </summary>
    public static ApiService Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("ApiService").AddComponent<ApiService>();
            }
            return instance;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void Get(string url, Action<string> onSuccess, Action<string> onError, bool requiresAuth)
    {
        StartCoroutine(SendRequest(UnityWebRequest.Get(url), onSuccess, onError, requiresAuth));
    }

    public void Post(string url, string json, Action<string> onSuccess, Action<string> onError, bool requiresAuth)
    {
        StartCoroutine(SendRequest(UnityWebRequest.Post(url, json, "application/json"), onSuccess, onError, requiresAuth));
    }

    private IEnumerator SendRequest(UnityWebRequest request, Action<string> onSuccess, Action<string> onError, bool requiresAuth)
    {
        using (request)
        {
            if (requiresAuth)
            {
                request.SetRequestHeader("Authorization", "Bearer " + ApiConfig.AuthToken);
            }

            yield return request.SendWebRequest();

            // Connection and HTTP errors both go to onError
            if (request.result == UnityWebRequest.Result.Success)
            {
                onSuccess?.Invoke(request.downloadHandler.text);
            }
            else
            {
                onError?.Invoke(request.error);
            }
        }
    }
}
