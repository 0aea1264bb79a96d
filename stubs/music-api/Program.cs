// Stand-in for the music API server, which can't be had here: a small working replacement that answers
// /playlist/detail and /song/detail on http://127.0.0.1:3000 from the songs and playlists in data.json.
using System.Text.Encodings.Web;
using System.Text.Json;

var json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), json)!;
var songs = data.Songs.ToDictionary(song => song.Id.ToString());

var app = WebApplication.Create(args);
app.MapGet("/playlist/detail", (string id) =>
    data.Playlists.FirstOrDefault(playlist => playlist.Id.ToString() == id) is { } playlist
        ? Results.Json(new { code = 200, playlist = new { playlist.Id, playlist.Name, tracks = playlist.TrackIds.Select(track => songs[track.ToString()]) } }, json)
        : Results.Json(new { code = 404, msg = "playlist not found" }, json, statusCode: 404));
app.MapGet("/song/detail", (string ids) =>
    Results.Json(new { songs = ids.Split(',').Where(songs.ContainsKey).Select(songId => songs[songId]), code = 200 }, json));
app.Run("http://127.0.0.1:3000");

record Named(long Id, string Name); // an artist or an album
record Song(string Name, long Id, Named[] Ar, Named Al);
record Playlist(long Id, string Name, long[] TrackIds);
record Data(Song[] Songs, Playlist[] Playlists);
