// A plain stand-in for the product's web server: the endpoints that the editor and the player call
// under /mimevex/web/, answered from what it holds in its data folder (users, contents and their
// files, the media bin, the answers received and the analytics posts). It gives no canned answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

public class Server
{
    const string Root = "/mimevex/web";
    readonly string mData;
    readonly JsonObject mSettings;
    readonly Dictionary<string, string> mSessions = new Dictionary<string, string>();
    readonly object mLock = new object();

    Server(string data)
    {
        mData = Path.GetFullPath(data);
        Directory.CreateDirectory(mData);
        string seed = Path.Combine(AppContext.BaseDirectory, "users.json");
        if (!File.Exists(Users)) File.Copy(seed, Users);
        if (!File.Exists(Contents)) File.WriteAllText(Contents, "[]");
        string settings = Path.Combine(mData, "settings.json");
        if (!File.Exists(settings)) File.Copy(Path.Combine(AppContext.BaseDirectory, "settings.json"), settings);
        mSettings = JsonNode.Parse(File.ReadAllText(settings)).AsObject();
    }

    string Users => Path.Combine(mData, "users.json");
    string Contents => Path.Combine(mData, "contents.json");
    string FilesDir => Path.Combine(mData, "mimevexdata");

    /// <summary>Builds the server on the urls, keeping its state in the data folder.</summary>
    public static WebApplication Build(string urls, string data)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls(urls);
        builder.Logging.SetMinimumLevel(Microsoft.Extensions.Logging.LogLevel.Warning);
        var app = builder.Build();
        new Server(data).Map(app);
        return app;
    }

    static IResult Json(JsonNode n) => Results.Text(n.ToJsonString(), "application/json");
    static IResult Ok(JsonObject o = null) { o ??= new JsonObject(); o["status"] = true; return Json(o); }
    static IResult Error(int code, string message, string method) => Json(new JsonObject
    {
        ["status"] = false,
        ["error"] = new JsonObject { ["code"] = code, ["message"] = message, ["method"] = method }
    });

    JsonArray Load(string file) { lock (mLock) return JsonNode.Parse(File.ReadAllText(file)).AsArray(); }
    void Save(string file, JsonArray a) { lock (mLock) File.WriteAllText(file, a.ToJsonString(new JsonSerializerOptions { WriteIndented = true })); }

    // ----------------------------- PASSWORDS ------------------------------ //

    byte[] Rijndael(bool encrypt, byte[] data, string ivBase64)
    {
        byte[] key = new byte[32];
        byte[] k = Encoding.UTF8.GetBytes((string)mSettings["cryptKey"]);
        Array.Copy(k, key, Math.Min(32, k.Length));
        var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(256)), new Pkcs7Padding());
        cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(key), Convert.FromBase64String(ivBase64)));
        return cipher.DoFinal(data);
    }

    /// <summary>"cipher|iv", both in base64, as the programs' UserDesc writes it.</summary>
    string Decrypt(string encrypted)
    {
        try
        {
            string[] parts = encrypted.Split('|');
            return Encoding.UTF8.GetString(Rijndael(false, Convert.FromBase64String(parts[0]), parts[1]));
        }
        catch (Exception) { return null; }
    }

    string Encrypt(string plain)
    {
        string iv = Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32));
        return Convert.ToBase64String(Rijndael(true, Encoding.UTF8.GetBytes(plain), iv)) + "|" + iv;
    }

    JsonObject Authenticate(HttpRequest r)
    {
        string login = r.Query["username"], password = Decrypt(r.Query["encryptedPassword"].ToString());
        return Load(Users).Select(u => u.AsObject()).FirstOrDefault(u => (string)u["login"] == login && (string)u["password"] == password);
    }

    string Session(JsonObject user)
    {
        string key = Guid.NewGuid().ToString("N");
        lock (mLock) mSessions[key] = (string)user["login"];
        return key;
    }

    string UserOf(HttpRequest r)
    {
        lock (mLock) return mSessions.TryGetValue(r.Query["apikey"].ToString(), out var login) ? login : null;
    }

    // ----------------------------- CONTENTS ------------------------------ //

    static long Stamp(string file) => File.Exists(file) ? new DateTimeOffset(File.GetLastWriteTimeUtc(file)).ToUnixTimeSeconds() : 0;
    string FileOf(JsonNode c, string language, string name) => Path.Combine(FilesDir, (string)c["code"], language, name);

    /// <summary>A content as the player's login lists it, with one localisation a language that has files.</summary>
    JsonObject PlayerContent(JsonNode c)
    {
        var locs = new JsonArray();
        foreach (var kv in c["localisations"].AsObject())
        {
            string mp4 = FileOf(c, kv.Key, "video.mp4"), fvo = FileOf(c, kv.Key, "desc.fvo");
            locs.Add(new JsonObject
            {
                ["langue"] = kv.Key, ["texte"] = (string)kv.Value["texte"],
                ["fvo"] = File.Exists(fvo) ? "desc.fvo" : "", ["mp4"] = File.Exists(mp4) ? "video.mp4" : "",
                ["fvo_last_updated"] = Stamp(fvo), ["mp4_last_updated"] = Stamp(mp4)
            });
        }
        return new JsonObject
        {
            ["code"] = (string)c["code"], ["id"] = (int)c["id"], ["date_maj"] = (string)c["date_maj"],
            ["themes"] = c["themes"]?.DeepClone() ?? new JsonArray(),
            ["localisations"] = locs
        };
    }

    JsonObject EditorContent(JsonNode c)
    {
        var locs = new JsonArray();
        foreach (var kv in c["localisations"].AsObject())
        {
            string mp4 = FileOf(c, kv.Key, "video.mp4"), fvo = FileOf(c, kv.Key, "desc.fvo");
            locs.Add(new JsonObject
            {
                ["fvo"] = File.Exists(fvo) ? "desc.fvo" : "", ["mp4"] = File.Exists(mp4) ? "video.mp4" : "",
                ["fvoLastUpdated"] = Stamp(fvo), ["mp4LastUpdated"] = Stamp(mp4), ["code"] = kv.Key
            });
        }
        return new JsonObject
        {
            ["active"] = true, ["id"] = (int)c["id"], ["titre"] = (string)c["titre"], ["code"] = (string)c["code"],
            ["token"] = (string)c["token"], ["localisations"] = locs
        };
    }

    /// <summary>The contents that have a video in some language.</summary>
    IEnumerable<JsonNode> Published() => Load(Contents).Where(c => c["localisations"].AsObject().Any(kv => File.Exists(FileOf(c, kv.Key, "video.mp4"))));

    // ----------------------------- ROUTES ------------------------------ //

    void Map(WebApplication app)
    {
        app.MapGet(Root + "/api/login", (HttpRequest r) =>
        {
            var user = Authenticate(r);
            if (user == null) return Error(401, "Bad login or password", "login");
            var res = new JsonObject
            {
                ["prenom"] = (string)user["prenom"], ["nom"] = (string)user["nom"], ["apikey"] = Session(user),
                ["role"] = (string)user["role"], ["encryptedPassword"] = r.Query["encryptedPassword"].ToString(),
                ["contenus"] = new JsonArray(Published().Select(c => (JsonNode)PlayerContent(c)).ToArray()),
                ["apprenants"] = new JsonArray()
            };
            if ((string)user["role"] != "ROLE_APPRENANT")
                foreach (var u in Load(Users).Where(u => (string)u["role"] == "ROLE_APPRENANT"))
                    res["apprenants"].AsArray().Add(new JsonObject
                    {
                        ["prenom"] = (string)u["prenom"], ["nom"] = (string)u["nom"], ["login"] = (string)u["login"],
                        ["encryptedPassword"] = Encrypt((string)u["password"]),
                        ["contenus"] = new JsonArray(Published().Select(c => (JsonNode)new JsonObject { ["code"] = (string)c["code"] }).ToArray())
                    });
            return Ok(res);
        });
        app.MapGet(Root + "/api/logout", (HttpRequest r) => { lock (mLock) mSessions.Remove(r.Query["apikey"].ToString()); return Ok(); });
        app.MapGet(Root + "/api/parameters", () =>
        {
            var p = new JsonObject();
            foreach (var kv in mSettings["parameters"]?.AsObject() ?? new JsonObject()) p[kv.Key] = (string)kv.Value;
            return Ok(new JsonObject { ["parameters"] = p });
        });
        app.MapGet(Root + "/api/existContenus", (HttpRequest r) =>
        {
            var codes = new HashSet<string>(Load(Contents).Select(c => (string)c["code"]));
            var res = new JsonObject();
            foreach (string code in r.Query["contenus"].ToString().Split(';', StringSplitOptions.RemoveEmptyEntries))
                res[code] = codes.Contains(code) ? "true" : "false";
            return Ok(new JsonObject { ["contenus"] = res });
        });
        app.MapPost(Root + "/api/reponses", async (HttpRequest r) =>
        {
            var form = await r.ReadFormAsync();
            string login = UserOf(r) ?? UserOfKey(form["apikey"]);
            if (login == null) return Error(403, "Unknown apikey", "reponses");
            string dir = Path.Combine(mData, "reponses");
            Directory.CreateDirectory(dir);
            lock (mLock) File.AppendAllText(Path.Combine(dir, login + ".json"), form["json"] + "\n");
            return Ok();
        });

        app.MapGet(Root + "/api/editeur/login", (HttpRequest r) =>
        {
            var user = Authenticate(r);
            if (user == null || (string)user["role"] == "ROLE_APPRENANT") return Error(401, "Bad login or password", "editeur/login");
            return Ok(new JsonObject { ["prenom"] = (string)user["prenom"], ["nom"] = (string)user["nom"], ["role"] = (string)user["role"], ["apikey"] = Session(user) });
        });
        app.MapGet(Root + "/api/editeur/logout", (HttpRequest r) => { lock (mLock) mSessions.Remove(r.Query["apikey"].ToString()); return Ok(); });
        app.MapGet(Root + "/api/editeur/chutier", (HttpRequest r) =>
        {
            if (UserOf(r) == null) return Error(403, "Unknown apikey", "editeur/chutier");
            string dir = Path.Combine(mData, "chutier");
            Directory.CreateDirectory(dir);
            var list = new JsonArray();
            foreach (var f in Directory.GetFiles(dir).OrderBy(f => f))
                list.Add(new JsonObject
                {
                    ["path"] = "chutier/" + Path.GetFileName(f), ["dateModification"] = File.GetLastWriteTimeUtc(f).ToString("yyyy-MM-dd HH:mm:ss"),
                    ["nom"] = Path.GetFileNameWithoutExtension(f), ["size"] = (int)new FileInfo(f).Length, ["thumb"] = "", ["description"] = ""
                });
            return Ok(new JsonObject { ["chutier"] = list });
        });
        app.MapGet(Root + "/api/editeur/contenus", (HttpRequest r) =>
        {
            if (UserOf(r) == null) return Error(403, "Unknown apikey", "editeur/contenus");
            return Ok(new JsonObject { ["contenus"] = new JsonArray(Load(Contents).Select(c => (JsonNode)EditorContent(c)).ToArray()) });
        });
        app.MapGet(Root + "/api/editeur/create-contenu", (HttpRequest r) =>
        {
            if (UserOf(r) == null) return Error(403, "Unknown apikey", "editeur/create-contenu");
            var all = Load(Contents);
            int id = all.Count == 0 ? 1 : all.Max(c => (int)c["id"]) + 1;
            all.Add(new JsonObject
            {
                ["id"] = id, ["code"] = "contenu_" + id, ["titre"] = r.Query["title"].ToString(), ["token"] = Guid.NewGuid().ToString("N"),
                ["date_maj"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"),
                ["localisations"] = new JsonObject { [r.Query["language"].ToString()] = new JsonObject { ["texte"] = r.Query["title"].ToString() } }
            });
            Save(Contents, all);
            return Ok(new JsonObject { ["id"] = id });
        });
        app.MapGet(Root + "/api/editeur/update-contenu", (HttpRequest r) =>
        {
            if (UserOf(r) == null) return Error(403, "Unknown apikey", "editeur/update-contenu");
            var all = Load(Contents);
            var c = all.FirstOrDefault(x => (string)x["token"] == r.Query["contenu"].ToString());
            if (c == null) return Error(404, "Unknown content", "editeur/update-contenu");
            string lang = r.Query["language"];
            if (c["localisations"][lang] == null) c["localisations"][lang] = new JsonObject { ["texte"] = (string)c["titre"] };
            Save(Contents, all);
            return Ok();
        });
        app.MapGet(Root + "/api/editeur/permissionToUpload", (HttpRequest r) =>
        {
            if (UserOf(r) == null) return Error(403, "Unknown apikey", "editeur/permissionToUpload");
            bool tooBig = long.Parse(r.Query["dataSize"]) > (long)mSettings["maxUploadSize"];
            return Ok(new JsonObject { ["code"] = tooBig ? "1" : "0", ["codeTranslation"] = tooBig ? "Upload too big" : "" });
        });
        app.MapPut(Root + "/api/editeur/upload", async (HttpRequest r) =>
        {
            if (UserOf(r) == null) return Error(403, "Unknown apikey", "editeur/upload");
            var all = Load(Contents);
            var c = all.FirstOrDefault(x => (string)x["token"] == r.Query["contenu"].ToString());
            if (c == null) return Error(404, "Unknown content", "editeur/upload");
            string lang = r.Query["language"], type = r.Query["type"];
            if (type != "video" && type != "fvo") return Error(400, "Unknown type", "editeur/upload");
            string file = FileOf(c, lang, type == "video" ? "video.mp4" : "desc.fvo");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var fs = File.Create(file)) await r.Body.CopyToAsync(fs);
            c["localisations"][lang] ??= new JsonObject();
            c["localisations"][lang]["texte"] = r.Query["libelleTraduction"].ToString();
            c["date_maj"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
            Save(Contents, all);
            return Ok();
        });

        // Analytics posts are kept as they come.
        app.MapPost("/collect", async (HttpRequest r) =>
        {
            string body = await new StreamReader(r.Body).ReadToEndAsync();
            lock (mLock) File.AppendAllText(Path.Combine(mData, "collect.log"), body + "\n");
            return Results.Ok();
        });

        // HttpTest's upload: the file PUT is kept as it comes.
        app.MapPut("/A/receive.php", async (HttpRequest r) =>
        {
            using (var fs = File.Create(Path.Combine(mData, "received"))) await r.Body.CopyToAsync(fs);
            return Results.Ok();
        });

        // Files: the contents under mimevexdata/, the media bin and its thumbnails; HEAD and ranges are served.
        app.MapMethods(Root + "/{**path}", new[] { "GET", "HEAD" }, (HttpRequest r, string path) =>
        {
            string rel = string.Join("/", (path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries).Where(s => s != ".."));
            string file = Path.Combine(mData, rel);
            if (!File.Exists(file)) return Results.NotFound();
            return Results.File(file, "application/octet-stream", enableRangeProcessing: true);
        });
    }

    string UserOfKey(string key) { lock (mLock) return key != null && mSessions.TryGetValue(key, out var l) ? l : null; }
}
