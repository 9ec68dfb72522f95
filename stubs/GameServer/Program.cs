// Stand-in for the game's server, which is not rebuilt here: it keeps one player's balance in memory and
// answers the three calls the round screen makes, on 127.0.0.1. Bets are settled by the real server
// elsewhere, so this one keeps the latest set of bets and charges nothing.
// Options: --port (5080), --balance (1000), --pending (0: winnings that the next claim adds).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

decimal balance = Option("--balance", 1000m);
decimal pending = Option("--pending", 0m);
int port = (int)Option("--port", 5080m);
string latestBets = "[]";

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Prefixes.Add($"http://localhost:{port}/");
listener.Start();
Console.WriteLine($"Game server stand-in listening on http://127.0.0.1:{port}/ (balance {balance}, pending {pending})");

while (true)
{
    HttpListenerContext context = listener.GetContext();
    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
    string route = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath;
    string answer;
    int status = 200;
    switch (route)
    {
        case "GET /api/player/balance":
            answer = BalanceAnswer();
            break;
        case "POST /api/bets/place":
            answer = PlaceBets(body, ref status);
            break;
        case "POST /api/winnings/claim":
            balance += pending;
            pending = 0;
            answer = BalanceAnswer();
            break;
        default:
            status = 404;
            answer = "{\"success\":false,\"message\":\"Not found\"}";
            break;
    }
    Console.WriteLine($"{route} {body} -> {status} {answer}");
    byte[] bytes = Encoding.UTF8.GetBytes(answer);
    context.Response.StatusCode = status;
    context.Response.ContentType = "application/json";
    context.Response.OutputStream.Write(bytes);
    context.Response.Close();
}

string BalanceAnswer() => "{\"success\":true,\"data\":{\"balance\":" + balance.ToString(CultureInfo.InvariantCulture) + "}}";

// The body is the round's whole set of bets; it replaces the set kept before.
string PlaceBets(string body, ref int status)
{
    try
    {
        JsonElement bets = JsonDocument.Parse(body).RootElement.GetProperty("bets");
        decimal total = bets.EnumerateArray().Sum(b => b.GetProperty("amount").GetDecimal());
        if (total > balance)
            return "{\"success\":false,\"message\":\"Insufficient balance\"}";
        latestBets = bets.GetRawText();
        Console.WriteLine($"Bets kept for the round: {latestBets} (total {total})");
        return BalanceAnswer();
    }
    catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is KeyNotFoundException)
    {
        status = 400;
        return "{\"success\":false,\"message\":\"Bad request\"}";
    }
}

decimal Option(string name, decimal fallback)
{
    int at = Array.IndexOf(args, name);
    return at >= 0 && at + 1 < args.Length ? decimal.Parse(args[at + 1], CultureInfo.InvariantCulture) : fallback;
}
