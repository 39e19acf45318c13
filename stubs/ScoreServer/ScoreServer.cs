// Stands in for the game's high-score web server, on this machine: GET /index.php?name=N&score=S stores a
// score, GET /displayunity.php lists the best ten, one "name score" a line. Scores live while it runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public class ScoreServer
{
    /// <summary>What the game takes for "No scores!".</summary>
    const string NoScores = "     ";

    readonly HttpListener listener = new HttpListener();
    readonly List<(string name, int score)> scores = new List<(string name, int score)>();

    public ScoreServer(int port)
    {
        listener.Prefixes.Add("http://localhost:" + port + "/");
    }

    /// <summary>Usage: ScoreServer [port; default 8080].</summary>
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        new ScoreServer(port).Start();
        Console.WriteLine("score server listening on http://localhost:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return; // stopped
            }
            var query = context.Request.QueryString;
            string body;
            lock (scores)
            {
                switch (context.Request.HttpMethod == "GET" ? context.Request.Url.AbsolutePath : "")
                {
                    case "/index.php" when !string.IsNullOrEmpty(query["name"]) && int.TryParse(query["score"], out int score):
                        scores.Add((query["name"], score));
                        body = "OK";
                        break;
                    case "/displayunity.php":
                        var best = scores.OrderByDescending(s => s.score).Take(10).Select(s => s.name + " " + s.score);
                        body = scores.Count == 0 ? NoScores : string.Join("\n", best);
                        break;
                    default:
                        context.Response.StatusCode = 400;
                        body = "bad request";
                        break;
                }
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
