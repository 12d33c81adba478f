// Stand-in for the game's server under .../MagicShellServer/: GetBundle answers the bundles of its
// bundles folder, tts speaks a text as a WAV tone whose length grows with the text. Both check the
// request's seal. Usage: ShellServer 127.0.0.1:PORT
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

// Runs as an ASP.NET Core minimal app on the address given as the first argument. Each handler
// recomputes the seal from the request's fields and zulu value and refuses a mismatch; GetBundle
// answers with a payload, alert and errorCode envelope, filling payload from the file
// id_language.json, or alert and errorCode on failure.
const string SALT = "YOUR_SALT_HERE"; // the salt ServiceClient seals its requests with
const int ERROR_UNKNOWN_BUNDLE = 3;
const int ERROR_BAD_SEAL = 4;

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
var app = builder.Build();
var bundles = Path.Combine(AppContext.BaseDirectory, "bundles");

app.MapPost("/MagicShellServer/GetBundle", async (HttpRequest request) =>
{
    var body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync())!;
    var id = (string?)body["bundle"]?["id"] ?? string.Empty;
    var language = (string?)body["bundle"]?["language"] ?? string.Empty;
    if (Seal("Bundle:" + id + ";" + language, (string?)body["zulu"]) != (string?)body["seal"])
    {
        return Error(ERROR_BAD_SEAL, "Request refused", "The request's seal does not match.");
    }
    var file = Path.Combine(bundles, Path.GetFileName(id + "_" + language.ToLowerInvariant() + ".json"));
    if (!File.Exists(file))
    {
        return Error(ERROR_UNKNOWN_BUNDLE, "Unknown bundle", "There is no bundle " + id + " in " + language + ".");
    }
    return Results.Text(new JsonObject { ["payload"] = JsonNode.Parse(File.ReadAllText(file)), ["alert"] = null, ["errorCode"] = null }.ToJsonString(), "text/json");
});

app.MapGet("/MagicShellServer/tts", (string text, string lang, string seal, string zulu, string codec, string? custom) =>
{
    var raw = Convert.ToBase64String(Encoding.UTF8.GetBytes(text + ":" + lang + ":" + codec + ":" + (custom == "yes" ? "yes" : "no")));
    if (Seal(raw, zulu) != seal) return Results.StatusCode(403);
    return Results.Bytes(Wav(text), "audio/wav");
});

app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("ShellServer listening on http://" + args[0]));
app.Run("http://" + args[0]);

static string Seal(string data, string? zulu)
{
    var hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(data + "-" + zulu + "-" + SALT)));
    return hash.Substring(2, 8).ToLowerInvariant();
}

static IResult Error(int errorCode, string title, string message)
{
    var alert = new JsonObject { ["show"] = true, ["title"] = title, ["message"] = message };
    return Results.Text(new JsonObject { ["payload"] = null, ["alert"] = alert, ["errorCode"] = errorCode }.ToJsonString(), "text/json");
}

// 16 bit mono PCM: 0.5 s plus 50 ms a character, at a pitch taken from the text.
static byte[] Wav(string text)
{
    const int RATE = 22050;
    var samples = (int)((0.5 + 0.05 * text.Length) * RATE);
    var pitch = 200 + MD5.HashData(Encoding.UTF8.GetBytes(text))[0] * 2;
    var stream = new MemoryStream();
    var writer = new BinaryWriter(stream);
    writer.Write(Encoding.ASCII.GetBytes("RIFF"));
    writer.Write(36 + samples * 2);
    writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
    writer.Write(16);
    writer.Write((short)1);
    writer.Write((short)1);
    writer.Write(RATE);
    writer.Write(RATE * 2);
    writer.Write((short)2);
    writer.Write((short)16);
    writer.Write(Encoding.ASCII.GetBytes("data"));
    writer.Write(samples * 2);
    for (int i = 0; i < samples; i++)
    {
        writer.Write((short)(0.3 * short.MaxValue * Math.Sin(2 * Math.PI * pitch * i / RATE)));
    }
    return stream.ToArray();
}
