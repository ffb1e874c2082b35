// Stand-in for the game's leaderboard server, which is not here: an HttpListener on localhost at the
// port WebAPIClient names, serving exactly what Game's routes need: users by name and device, scores
// (all-time and this week's), positions, and uploaded images. Users and scores are kept in ApiServer.json
// in Application.persistentDataPath, read at the start and written on each change; images stay in memory.
// The player and the tests start it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class ApiServer
{
    public const int port = 43963;

    class Entry
    {
        public string name;
        public int score;
        public DateTime time;
    }

    class Saved
    {
        public Dictionary<string, string> users;
        public List<Entry> scores;
    }

    static HttpListener listener;
    static readonly object gate = new object();
    static readonly Dictionary<string, string> users = new Dictionary<string, string>();
    static readonly List<Entry> scores = new List<Entry>();
    static readonly Dictionary<string, byte[]> images = new Dictionary<string, byte[]>();

    /// <summary>The server's clock; the tests move it on.</summary>
    public static Func<DateTime> now = () => DateTime.UtcNow;

    public static bool running { get { return listener != null; } }

    static string FilePath { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "ApiServer.json"); } }

    public static void Start()
    {
        if (listener != null)
            return;
        lock (gate)
        {
            users.Clear();
            scores.Clear();
            if (File.Exists(FilePath))
            {
                Saved saved = JsonConvert.DeserializeObject<Saved>(File.ReadAllText(FilePath));
                foreach (var user in saved.users)
                    users.Add(user.Key, user.Value);
                scores.AddRange(saved.scores);
            }
        }
        listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:" + port + "/");
        listener.Start();
        HttpListener current = listener;
        new Thread(() => Serve(current)) { IsBackground = true }.Start();
    }

    public static void Stop()
    {
        if (listener == null)
            return;
        listener.Close();
        listener = null;
    }

    /// <summary>Forgets every user, score and image, in the file as well.</summary>
    public static void Clear()
    {
        lock (gate)
        {
            users.Clear();
            scores.Clear();
            images.Clear();
            now = () => DateTime.UtcNow;
            Save();
        }
    }

    static void Save()
    {
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(new Saved { users = users, scores = scores }));
    }

    static void Serve(HttpListener from)
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = from.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                lock (gate)
                    Handle(context);
            }
            catch (Exception e)
            {
                Answer(context, 500, Encoding.UTF8.GetBytes(e.Message));
            }
        }
    }

    static void Answer(HttpListenerContext context, int status, byte[] body)
    {
        context.Response.StatusCode = status;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    static void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string name = request.QueryString["name"];
        string device = request.QueryString["device"];
        byte[] body;
        using (var read = new MemoryStream())
        {
            request.InputStream.CopyTo(read);
            body = read.ToArray();
        }
        string path = request.Url.AbsolutePath;
        object answer;
        string registered;

        switch (request.HttpMethod + " " + path)
        {
            case "GET /api/users":
                answer = users.ContainsKey(name);
                break;
            case "GET /api/users/authenticate":
                answer = users.TryGetValue(name, out registered) && registered == device;
                break;
            case "POST /api/users":
            {
                JObject user = JObject.Parse(Encoding.UTF8.GetString(body));
                name = (string)user["name"];
                answer = !string.IsNullOrEmpty(name) && !users.ContainsKey(name);
                if ((bool)answer)
                {
                    users.Add(name, (string)user["device"]);
                    Save();
                }
                break;
            }
            case "POST /api/scores":
            {
                JObject post = JObject.Parse(Encoding.UTF8.GetString(body));
                name = (string)post["name"];
                answer = name != null && users.TryGetValue(name, out registered) && registered == (string)post["device"];
                if ((bool)answer)
                {
                    scores.Add(new Entry { name = name, score = (int)post["score"], time = now() });
                    Save();
                }
                break;
            }
            case "GET /api/scores":
            case "GET /api/scores/weekly":
                answer = Board(path.EndsWith("weekly")).Skip(int.Parse(request.QueryString["offset"]))
                    .Take(int.Parse(request.QueryString["count"])).Select(e => e.name + "," + e.score).ToArray();
                break;
            case "GET /api/scores/position":
            case "GET /api/scores/weekly/position":
                answer = Board(path.Contains("weekly")).FindIndex(e => e.name == name);
                break;
            case "POST /api/images":
            {
                string id = Guid.NewGuid().ToString("N") + ".png";
                images[id] = body;
                answer = string.Format("http://{0}/api/images/{1}", request.Headers["Host"], id);
                break;
            }
            default:
                byte[] image;
                if (request.HttpMethod == "GET" && path.StartsWith("/api/images/") && images.TryGetValue(path.Substring(12), out image))
                    Answer(context, 200, image);
                else
                    Answer(context, 404, Encoding.UTF8.GetBytes("No route " + path));
                return;
        }
        Answer(context, 200, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer)));
    }

    /// <summary>Each name's best score, best first; the weekly board counts scores since Monday.</summary>
    static List<Entry> Board(bool weekly)
    {
        DateTime today = now().Date;
        DateTime since = weekly ? today.AddDays(-(((int)today.DayOfWeek + 6) % 7)) : DateTime.MinValue;
        return scores.Where(e => e.time >= since).GroupBy(e => e.name)
            .Select(g => new Entry { name = g.Key, score = g.Max(e => e.score) })
            .OrderByDescending(e => e.score).ThenBy(e => e.name).ToList();
    }
}
