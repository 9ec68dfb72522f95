using System;

/// <summary>
/// Where the game server is: GAME_API_URL (default http://localhost:5080) and the GAME_API_TOKEN sent as bearer token.
/// </summary>
public static class ApiConfig
{
    public static string BaseUrl
    {
        get
        {
            string url = Environment.GetEnvironmentVariable("GAME_API_URL");
            return string.IsNullOrEmpty(url) ? "http://localhost:5080" : url.TrimEnd('/');
        }
    }

    public static string AuthToken => Environment.GetEnvironmentVariable("GAME_API_TOKEN") ?? "";

    /// <summary>
    /// Full URL of an API path such as "/api/player/balance"
    /// </summary>
    public static string Url(string path)
    {
        return BaseUrl + path;
    }
}
