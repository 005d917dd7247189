// Stands in for the contour web service that the add-ins publish to and read from; it keeps the
// contours in memory and listens on 127.0.0.1 only. Written from its callers:
// - the palette's upload: a POST of "Version=..&Farbe=..&Titel=..&Beschreibung=..&Punkte=..&Typ=..";
//   answers the new id as a JSON array of one string, or a text with "Error: ".
// - the read API: GET .../<id> answers {"Data":[{Title, Description, Color, Typ, Points}]}, each
//   pair of Punkte a point (X then Y) and I the number of its polyline; an unknown id, empty Data.
// - the dialog's upload: a POST of "<TAG: value" fields (VERSION, COLOR, REQUESTED_MAP_NAME,
//   REQUESTED_MAP_COMMENT, POINTS, ENCLOSED); answers the id in the same wrapping.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace ContourService
{
    public class Service
    {
        private readonly ConcurrentDictionary<string, Dictionary<string, string>> _contours = new ConcurrentDictionary<string, Dictionary<string, string>>();
        private readonly HttpListener _listener = new HttpListener();
        private int _lastId;

        public Service(int port)
        {
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public void Start()
        {
            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        public void Stop() => _listener.Close();

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return;
            }

            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var answer = context.Request.HttpMethod == "GET"
                ? Read(context.Request.Url.Segments.Last())
                : Store(body.StartsWith("<") ? ParseTagged(body) : ParseForm(body));
            Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} -> {answer}");
            var bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            return body.Split('&').Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : string.Empty);
        }

        private static Dictionary<string, string> ParseTagged(string body)
        {
            var fields = body.Split(new[] { '<' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { ": " }, 2, StringSplitOptions.None))
                .ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : string.Empty);
            return new Dictionary<string, string>
            {
                ["Version"] = Field(fields, "VERSION"),
                ["Farbe"] = Field(fields, "COLOR"),
                ["Titel"] = Field(fields, "REQUESTED_MAP_NAME"),
                ["Beschreibung"] = Field(fields, "REQUESTED_MAP_COMMENT"),
                ["Punkte"] = Field(fields, "POINTS"),
                ["Typ"] = Field(fields, "ENCLOSED") == "TRUE" ? "closed" : "open"
            };
        }

        private static string Field(Dictionary<string, string> fields, string name)
        {
            return fields.TryGetValue(name, out var value) ? value : string.Empty;
        }

        private string Store(Dictionary<string, string> contour)
        {
            if (string.IsNullOrEmpty(Field(contour, "Punkte")))
                return "Error: no points";
            var id = System.Threading.Interlocked.Increment(ref _lastId).ToString(CultureInfo.InvariantCulture);
            _contours[id] = contour;
            return JsonConvert.SerializeObject(new[] { id });
        }

        private string Read(string id)
        {
            if (!_contours.TryGetValue(id, out var contour))
                return JsonConvert.SerializeObject(new { Id = id, Data = new object[0] });
            var points = Field(contour, "Punkte").Split('|').SelectMany((line, index) =>
            {
                var numbers = line.Split(',');
                return Enumerable.Range(0, numbers.Length / 2).Select(i => new
                {
                    X = double.Parse(numbers[2 * i], CultureInfo.InvariantCulture),
                    Y = double.Parse(numbers[2 * i + 1], CultureInfo.InvariantCulture),
                    I = index
                });
            });
            var datum = new
            {
                Title = Field(contour, "Titel"),
                Description = Field(contour, "Beschreibung"),
                Color = Field(contour, "Farbe"),
                Typ = Field(contour, "Typ"),
                Points = points.ToArray()
            };
            return JsonConvert.SerializeObject(new { Id = id, Data = new[] { datum } });
        }

        public static void Main(string[] args)
        {
            var service = new Service(int.Parse(args[0], CultureInfo.InvariantCulture));
            service.Start();
            Console.WriteLine($"contour service on http://127.0.0.1:{args[0]}/");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
