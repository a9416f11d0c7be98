// Stand-in for the LED panel device: the panel's HTTP API exactly as the program calls it
// (login, info, config, control, uploads of albums and firmware), with the panel's state in memory.
namespace SELVEVIK.Panel
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// One answer: status, body and content type, and what to do once it has been sent.
    /// </summary>
    public class Reply
    {
        public int Status;
        public byte[] Body;
        public string Type;
        public Action After;

        public static Reply Json(int status, object value) => new Reply
        {
            Status = status,
            Type = "application/json",
            Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value))
        };
    }

    public class PanelApi
    {
        // The values of AuthService.DefaultCredential in the program; the password may be changed at start.
        public const string UserName = "<USERNAME>", DefaultPassword = "<PASSWORD>";
        private static readonly TimeSpan RebootTime = TimeSpan.FromSeconds(4), IdentifyTime = TimeSpan.FromSeconds(10);
        private static readonly string[] Roles = { "Master", "Slave", "Standalone" }, Modes = { "Player", "Streaming" };

        private readonly object sync = new object();
        private readonly HashSet<string> tokens = new HashSet<string>();
        private readonly Dictionary<string, (byte[] Data, DateTime On)> files = new Dictionary<string, (byte[], DateTime)>();
        private readonly List<Dictionary<string, string>> albums = new List<Dictionary<string, string>>();
        private readonly byte[] mac;
        private readonly string password;
        private string name, role, mode = "Player", firmware;
        private string staticAddress = "127.0.0.1", staticGateway = "127.0.0.1", staticNetmask = "255.0.0.0";
        private bool dhcp = true;
        private int rotation;
        private TimeSpan clockOffset;
        private DateTime identifyUntil, offlineUntil;

        public PanelApi(string name, string role, byte[] mac, string firmware, string password)
        {
            this.password = password;
            this.name = name;
            this.role = role;
            this.mac = mac;
            this.firmware = firmware;
        }

        public byte[] DiscoveryAnswer()
        {
            lock (sync)
            {
                return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { address = "127.0.0.1", mac = Mac("-"), name, role, api = "3.0.0", revision = "3.0.0" }));
            }
        }

        public Reply Handle(HttpListenerRequest request)
        {
            var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            var path = request.Url.AbsolutePath.TrimEnd('/');
            var route = request.HttpMethod + " " + path;

            lock (sync)
            {
                if (DateTime.UtcNow < offlineUntil)
                {
                    return new Reply { Status = 503 };
                }

                if (path == string.Empty)
                {
                    return new Reply { Status = 200, Type = "text/html", Body = Encoding.UTF8.GetBytes($"<html><body><h1>{WebUtility.HtmlEncode(name)}</h1><p>LED panel, firmware {firmware}</p></body></html>") };
                }

                try
                {
                    if (route == "POST /api/auth/login")
                    {
                        return Login(Json(body));
                    }

                    var token = request.Headers["x-access-token"];
                    if (string.IsNullOrEmpty(token) || !tokens.Contains(token))
                    {
                        return Reply.Json(401, new { error = "Unauthorized." });
                    }

                    switch (route)
                    {
                        case "GET /api/info/network": return Reply.Json(200, new { mac = new { address = Mac(":") } });
                        case "GET /api/info/general": return Reply.Json(200, new { mode, role, name, state = DateTime.UtcNow < identifyUntil ? "Identify" : "Idle", streaming = new { enabled = true }, album = new { name = AlbumName() } });
                        case "GET /api/info/version": return Reply.Json(200, new { api = new { version = 3 }, firmware = new { version = firmware } });
                        case "GET /api/info/display": return Reply.Json(200, new { driverBox = new { width = 20, height = 36 }, rotation });
                        case "GET /api/info/remote": return Reply.Json(200, new { usb = new { present = false } });
                        case "GET /api/info/service": return Reply.Json(200, new { driverBox = new { hasFactoryData = true } });
                        case "GET /api/config/network": return Reply.Json(200, new { dhcp, @static = new { address = staticAddress, gateway = staticGateway, netmask = staticNetmask } });
                        case "PUT /api/control/identify": identifyUntil = DateTime.UtcNow + IdentifyTime; return Empty();
                        case "POST /api/service/reset": return Reboot(firmware);
                        case "PATCH /api/config/general": return PatchGeneral(Json(body));
                        case "PUT /api/control/mode": return PutMode(Json(body));
                        case "PATCH /api/config/dateTime": return PatchDateTime(Json(body));
                        case "PATCH /api/config/display": return PatchDisplay(Json(body));
                        case "PATCH /api/config/network": return PatchNetwork(Json(body));
                        case "POST /api/service/firmware": return Upload(request, body.ToArray(), UpdateFirmware);
                        case "POST /api/content/albums": return Upload(request, body.ToArray(), StoreAlbumFile);
                        case "GET /api/content/albums": return Reply.Json(200, albums.Select(a => new { project = Info(a, "project"), surface = Info(a, "surface"), content = Info(a, "content") }));
                    }

                    if (request.HttpMethod == "GET" && path.StartsWith("/api/content/albums/") && files.TryGetValue(Uri.UnescapeDataString(path.Substring(20)), out var file))
                    {
                        return new Reply { Status = 200, Type = "application/octet-stream", Body = file.Data };
                    }

                    return Reply.Json(404, new { error = "Not found." });
                }
                catch (JsonException)
                {
                    return Reply.Json(400, new { error = "Invalid JSON." });
                }
            }
        }

        private Reply Login(JObject body)
        {
            if ((string)body["username"] != UserName || (string)body["password"] != password)
            {
                return Reply.Json(401, new { error = "Invalid credentials." });
            }

            var token = Guid.NewGuid().ToString("N");
            tokens.Add(token);
            return Reply.Json(200, new { accesstoken = token, account = new { Name = UserName, Can = new { ControlPlayer = true, ManageContent = true, ChangeSettings = true } } });
        }

        private Reply PatchGeneral(JObject body)
        {
            if (body["name"] != null)
            {
                var value = ((string)body["name"] ?? string.Empty).Trim();
                if (value.Length == 0 || value.Length > 32)
                {
                    return Refuse(new { name = "The name must have 1 to 32 characters." });
                }

                name = value;
            }

            if (body["role"] != null)
            {
                if (!Roles.Contains((string)body["role"]))
                {
                    return Refuse(new { role = "Unknown role." });
                }

                role = (string)body["role"];
            }

            return Empty();
        }

        private Reply PutMode(JObject body)
        {
            if (!Modes.Contains((string)body["mode"]))
            {
                return Refuse(new { mode = "Unknown mode." });
            }

            mode = (string)body["mode"];
            return Empty();
        }

        private Reply PatchDateTime(JObject body)
        {
            if (!DateTimeOffset.TryParse((string)body["dateTime"], out var value))
            {
                return Refuse(new { dateTime = "Invalid date and time." });
            }

            clockOffset = value - DateTimeOffset.Now;
            return Empty();
        }

        private Reply PatchDisplay(JObject body)
        {
            var value = (int?)body["rotation"];
            if (value != 0 && value != 90 && value != 180 && value != 270)
            {
                return Refuse(new { rotation = "The rotation must be 0, 90, 180 or 270." });
            }

            rotation = value.Value;
            return Empty();
        }

        private Reply PatchNetwork(JObject body)
        {
            if (body["static"] is JObject values)
            {
                var errors = new[] { "address", "gateway", "netmask" }.Where(key => !IsIPv4((string)values[key])).ToDictionary(key => key, key => "Invalid IPv4 address.");
                if (errors.Count > 0)
                {
                    return Refuse(new { @static = errors });
                }

                staticAddress = (string)values["address"];
                staticGateway = (string)values["gateway"];
                staticNetmask = (string)values["netmask"];
            }

            dhcp = (bool?)body["dhcp"] ?? dhcp;
            return Empty();
        }

        /// <summary>
        /// Reads the one file part of a multipart/form-data upload and checks it against the crc32 header.
        /// </summary>
        private Reply Upload(HttpListenerRequest request, byte[] body, Func<string, byte[], Reply> store)
        {
            var boundary = Encoding.ASCII.GetBytes("--" + Regex.Match(request.ContentType ?? string.Empty, "boundary=\"?([^\";]+)").Groups[1].Value);
            var start = boundary.Length > 2 ? IndexOf(body, boundary, 0) : -1;
            var headerEnd = start < 0 ? -1 : IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
            var end = headerEnd < 0 ? -1 : IndexOf(body, Encoding.ASCII.GetBytes("\r\n").Concat(boundary).ToArray(), headerEnd + 4);
            var headers = end < 0 ? string.Empty : Encoding.UTF8.GetString(body, start, headerEnd - start);
            var fileName = Path.GetFileName(Regex.Match(headers, "filename=\"?([^\";\r\n]+)").Groups[1].Value);
            if (fileName.Length == 0)
            {
                return Refuse(new { upload = "Expected multipart/form-data with one file." });
            }

            var data = new byte[end - headerEnd - 4];
            Array.Copy(body, headerEnd + 4, data, 0, data.Length);
            if (!long.TryParse(request.Headers["crc32"], out var crc) || unchecked((uint)crc) != Crc32(data))
            {
                return Refuse(new { upload = "The crc32 header does not match the file." });
            }

            return store(fileName, data);
        }

        /// <summary>
        /// Takes the version from a "version=N.N.N" line, else the first N.N.N in the file, and reboots into it.
        /// </summary>
        private Reply UpdateFirmware(string fileName, byte[] data)
        {
            var text = Encoding.UTF8.GetString(data);
            var match = Regex.Match(text, @"(?m)^\s*version\s*=\s*(\d+\.\d+\.\d+)");
            match = match.Success ? match : Regex.Match(text, @"(\d+\.\d+\.\d+)");
            return match.Success ? Reboot(match.Groups[1].Value) : Refuse(new { firmware = "No version found in the firmware file." });
        }

        /// <summary>
        /// Answers 200, then is offline for the reboot time; tokens stay valid.
        /// </summary>
        private Reply Reboot(string version)
        {
            var reply = Empty();
            reply.After = () =>
            {
                lock (sync)
                {
                    offlineUntil = DateTime.UtcNow + RebootTime;
                    firmware = version;
                }
            };
            return reply;
        }

        /// <summary>
        /// Keeps the file; a project (.lcp) starts a new album, the surface (.lsc) and content (.lcf) join the latest one.
        /// </summary>
        private Reply StoreAlbumFile(string fileName, byte[] data)
        {
            var ext = Path.GetExtension(fileName).ToLowerInvariant();
            var slot = ext == ".lcp" ? "project" : ext == ".lsc" ? "surface" : "content";
            files[fileName] = (data, DateTime.UtcNow);
            if (slot == "project")
            {
                albums.RemoveAll(a => a.TryGetValue("project", out var p) && p == fileName);
            }

            if (albums.Count == 0 || slot == "project" || albums[albums.Count - 1].ContainsKey(slot))
            {
                albums.Add(new Dictionary<string, string>());
            }

            albums[albums.Count - 1][slot] = fileName;
            return Empty();
        }

        private object Info(Dictionary<string, string> album, string slot) =>
            album.TryGetValue(slot, out var fileName) ? new { filename = fileName, uploadedOn = files[fileName].On, size = files[fileName].Data.Length } : null;

        private string AlbumName() =>
            albums.Count > 0 && albums[albums.Count - 1].TryGetValue("project", out var p) ? Path.GetFileNameWithoutExtension(p) : null;

        private string Mac(string separator) => string.Join(separator, mac.Select(b => b.ToString("X2")));

        private static Reply Empty() => Reply.Json(200, new { });

        private static Reply Refuse(object error) => Reply.Json(400, new { error });

        private static JObject Json(MemoryStream body) => body.Length == 0 ? new JObject() : JObject.Parse(Encoding.UTF8.GetString(body.ToArray()));

        private static bool IsIPv4(string text) =>
            text != null && Regex.IsMatch(text, @"^\d{1,3}(\.\d{1,3}){3}$") && text.Split('.').All(part => int.Parse(part) <= 255);

        private static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (var i = start; i <= data.Length - pattern.Length; i++)
            {
                var j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }

            return -1;
        }

        private static uint Crc32(byte[] data)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in data)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
            }

            return ~crc;
        }
    }
}
