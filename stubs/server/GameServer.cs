// Stand-in for the game's web server: an HttpListener on 127.0.0.1 that keeps levels, likes and games in a data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace Server
{
	public class GameServer
	{
		private class LevelRecord
		{
			public int id;
			public string name;
			public string description;
			public string author;
			public string file;
			public string image;
		}

		private class LikeRecord
		{
			public int levelid;
			public string player;
		}

		private class GameRecord
		{
			public int id;
			public int levelid;
			public string player;
			public float time;
			public string answers;
		}

		private class Upload
		{
			public string filename;
			public byte[] data;
		}

		private readonly string dataDir;
		private readonly string levelsDir;
		private readonly string imagesDir;
		private readonly string dataFile;
		private readonly object dataLock = new object();
		private readonly List<LevelRecord> levels = new List<LevelRecord>();
		private readonly List<LikeRecord> likes = new List<LikeRecord>();
		private readonly List<GameRecord> games = new List<GameRecord>();
		private HttpListener listener;
		private Thread thread;

		public string Url { get; private set; }

		public GameServer(string dataDir)
		{
			this.dataDir = Path.GetFullPath(dataDir);
			levelsDir = Path.Combine(this.dataDir, "user_levels");
			imagesDir = Path.Combine(this.dataDir, "level_images");
			dataFile = Path.Combine(this.dataDir, "data.xml");
			Directory.CreateDirectory(levelsDir);
			Directory.CreateDirectory(imagesDir);
			Load();
		}

		public void Start(int port)
		{
			Url = "http://127.0.0.1:" + port + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(Url);
			listener.Start();
			thread = new Thread(Listen);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			if (listener == null)
				return;
			listener.Close();
			thread.Join();
			listener = null;
		}

		private void Listen()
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
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		}

		private void Serve(HttpListenerContext context)
		{
			try
			{
				Handle(context.Request, context.Response);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				try
				{
					context.Response.StatusCode = 500;
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				try
				{
					context.Response.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		private void Handle(HttpListenerRequest request, HttpListenerResponse response)
		{
			string path = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/');
			bool get = request.HttpMethod == "GET";
			bool post = request.HttpMethod == "POST";
			if (get && path == "Hi.html")
			{
				Reply(response, "text/html", "Hi");
				return;
			}
			if (get && path.StartsWith("user_levels/"))
			{
				SendFile(response, levelsDir, path.Substring("user_levels/".Length));
				return;
			}
			if (get && path.StartsWith("level_images/"))
			{
				SendFile(response, imagesDir, path.Substring("level_images/".Length));
				return;
			}
			if (!post)
			{
				response.StatusCode = 404;
				return;
			}
			Dictionary<string, string> fields = new Dictionary<string, string>();
			Dictionary<string, Upload> files = new Dictionary<string, Upload>();
			ReadForm(request, fields, files);
			string userid = Field(fields, "userid");
			switch (path)
			{
				case "loadLevel.php":
					Reply(response, "text/plain", LoadLevel(fields, files));
					break;
				case "getLevels.php":
					Reply(response, "text/xml", GetLevels(fields, userid));
					break;
				case "likeLevel.php":
					Reply(response, "text/plain", Like(Field(fields, "levelid"), userid, true));
					break;
				case "unlikeLevel.php":
					Reply(response, "text/plain", Like(Field(fields, "levelid"), userid, false));
					break;
				case "newGame.php":
					Reply(response, "text/plain", NewGame(fields, userid));
					break;
				case "getGame.php":
					Reply(response, "text/xml", GetGame(Field(fields, "game"), userid));
					break;
				default:
					response.StatusCode = 404;
					break;
			}
		}

		private string LoadLevel(Dictionary<string, string> fields, Dictionary<string, Upload> files)
		{
			string name = Field(fields, "name");
			Upload file;
			files.TryGetValue("file", out file);
			if (name == "")
				return "error: no name";
			if (file == null)
				return "error: no level file";
			Upload image;
			files.TryGetValue("image", out image);
			lock (dataLock)
			{
				LevelRecord level = new LevelRecord();
				level.id = levels.Count == 0 ? 1 : levels.Max(l => l.id) + 1;
				level.name = name;
				level.description = Field(fields, "description");
				level.author = Field(fields, "userid");
				level.file = "lvl" + level.id + "_" + SafeName(Path.GetFileNameWithoutExtension(file.filename), "level") + ".xml";
				File.WriteAllBytes(Path.Combine(levelsDir, level.file), file.data);
				level.image = "";
				if (image != null)
				{
					level.image = "lvl" + level.id + "_" + SafeName(Path.GetFileName(image.filename), "image.png");
					File.WriteAllBytes(Path.Combine(imagesDir, level.image), image.data);
				}
				levels.Add(level);
				Save();
				return level.id + ";" + level.file;
			}
		}

		private string GetLevels(Dictionary<string, string> fields, string userid)
		{
			string order = Field(fields, "order");
			string search = Field(fields, "search");
			string crit = Field(fields, "crit");
			int limit;
			if (!int.TryParse(Field(fields, "limit"), NumberStyles.Integer, CultureInfo.InvariantCulture, out limit))
				limit = 0;
			lock (dataLock)
			{
				IEnumerable<LevelRecord> list = levels;
				if (search != "")
					list = list.Where(l => l.name.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0 || l.description.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0);
				if (crit != "")
					list = list.Where(l => l.author == crit);
				if (order == "highrating")
					list = list.OrderByDescending(l => Rating(l.id)).ThenByDescending(l => l.id);
				else
					list = list.OrderByDescending(l => l.id);
				if (limit > 0)
					list = list.Take(limit);
				return WriteLevels(list.Select(l => (Action<XmlWriter>)(w => WriteLevelAttributes(w, l, userid))));
			}
		}

		private string Like(string levelid, string userid, bool like)
		{
			int id;
			int.TryParse(levelid, NumberStyles.Integer, CultureInfo.InvariantCulture, out id);
			lock (dataLock)
			{
				if (!levels.Any(l => l.id == id))
					return "error: unknown level";
				bool has = likes.Any(k => k.levelid == id && k.player == userid);
				if (like && !has)
				{
					likes.Add(new LikeRecord { levelid = id, player = userid });
					Save();
				}
				else if (!like && has)
				{
					likes.RemoveAll(k => k.levelid == id && k.player == userid);
					Save();
				}
				return Rating(id).ToString(CultureInfo.InvariantCulture);
			}
		}

		private string NewGame(Dictionary<string, string> fields, string userid)
		{
			int levelid;
			int.TryParse(Field(fields, "levelid"), NumberStyles.Integer, CultureInfo.InvariantCulture, out levelid);
			float time;
			if (!float.TryParse(Field(fields, "time"), NumberStyles.Float, CultureInfo.InvariantCulture, out time))
				return "error: bad time";
			lock (dataLock)
			{
				if (!levels.Any(l => l.id == levelid))
					return "error: unknown level";
				GameRecord game = new GameRecord();
				game.id = games.Count == 0 ? 1 : games.Max(g => g.id) + 1;
				game.levelid = levelid;
				game.player = userid;
				game.time = time;
				game.answers = Field(fields, "game");
				games.Add(game);
				Save();
				return game.id.ToString(CultureInfo.InvariantCulture);
			}
		}

		private string GetGame(string gameid, string userid)
		{
			int id;
			int.TryParse(gameid, NumberStyles.Integer, CultureInfo.InvariantCulture, out id);
			lock (dataLock)
			{
				GameRecord game = games.FirstOrDefault(g => g.id == id);
				LevelRecord level = game == null ? null : levels.FirstOrDefault(l => l.id == game.levelid);
				if (level == null)
					return WriteLevels(new Action<XmlWriter>[0]);
				return WriteLevels(new Action<XmlWriter>[] { w => {
					WriteLevelAttributes(w, level, userid);
					w.WriteAttributeString("opponent", game.player);
					w.WriteAttributeString("opponentid", game.player);
					w.WriteAttributeString("time", game.time.ToString(CultureInfo.InvariantCulture));
				} });
			}
		}

		private int Rating(int levelid)
		{
			return likes.Count(k => k.levelid == levelid);
		}

		private void WriteLevelAttributes(XmlWriter w, LevelRecord level, string userid)
		{
			List<GameRecord> played = games.Where(g => g.levelid == level.id).ToList();
			w.WriteAttributeString("id", level.id.ToString(CultureInfo.InvariantCulture));
			w.WriteAttributeString("name", level.name);
			w.WriteAttributeString("description", level.description);
			w.WriteAttributeString("author", level.author);
			w.WriteAttributeString("levelurl", Url + "user_levels/" + level.file);
			w.WriteAttributeString("imageurl", level.image == "" ? "" : Url + "level_images/" + level.image);
			w.WriteAttributeString("rating", Rating(level.id).ToString(CultureInfo.InvariantCulture));
			w.WriteAttributeString("liked", likes.Any(k => k.levelid == level.id && k.player == userid) ? "1" : "0");
			w.WriteAttributeString("besttime", played.Count == 0 ? "0" : played.Min(g => g.time).ToString(CultureInfo.InvariantCulture));
			w.WriteAttributeString("finished", played.Count.ToString(CultureInfo.InvariantCulture));
		}

		private static string WriteLevels(IEnumerable<Action<XmlWriter>> nodes)
		{
			StringBuilder text = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			using (XmlWriter w = XmlWriter.Create(text, settings))
			{
				w.WriteStartElement("levels");
				foreach (Action<XmlWriter> node in nodes)
				{
					w.WriteStartElement("level");
					node(w);
					w.WriteEndElement();
				}
				w.WriteFullEndElement();
			}
			return text.ToString();
		}

		private void Load()
		{
			if (!File.Exists(dataFile))
				return;
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(dataFile);
			foreach (XmlElement e in doc.DocumentElement.SelectNodes("level"))
				levels.Add(new LevelRecord { id = int.Parse(e.GetAttribute("id"), CultureInfo.InvariantCulture), name = e.GetAttribute("name"), description = e.GetAttribute("description"), author = e.GetAttribute("author"), file = e.GetAttribute("file"), image = e.GetAttribute("image") });
			foreach (XmlElement e in doc.DocumentElement.SelectNodes("like"))
				likes.Add(new LikeRecord { levelid = int.Parse(e.GetAttribute("levelid"), CultureInfo.InvariantCulture), player = e.GetAttribute("player") });
			foreach (XmlElement e in doc.DocumentElement.SelectNodes("game"))
				games.Add(new GameRecord { id = int.Parse(e.GetAttribute("id"), CultureInfo.InvariantCulture), levelid = int.Parse(e.GetAttribute("levelid"), CultureInfo.InvariantCulture), player = e.GetAttribute("player"), time = float.Parse(e.GetAttribute("time"), CultureInfo.InvariantCulture), answers = e.GetAttribute("answers") });
		}

		// Called with dataLock held; the file is written beside the old one and then moved over it.
		private void Save()
		{
			string temp = dataFile + ".tmp";
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "\t";
			settings.Encoding = new UTF8Encoding(false);
			using (XmlWriter w = XmlWriter.Create(temp, settings))
			{
				w.WriteStartElement("data");
				foreach (LevelRecord l in levels)
				{
					w.WriteStartElement("level");
					w.WriteAttributeString("id", l.id.ToString(CultureInfo.InvariantCulture));
					w.WriteAttributeString("name", l.name);
					w.WriteAttributeString("description", l.description);
					w.WriteAttributeString("author", l.author);
					w.WriteAttributeString("file", l.file);
					w.WriteAttributeString("image", l.image);
					w.WriteEndElement();
				}
				foreach (LikeRecord k in likes)
				{
					w.WriteStartElement("like");
					w.WriteAttributeString("levelid", k.levelid.ToString(CultureInfo.InvariantCulture));
					w.WriteAttributeString("player", k.player);
					w.WriteEndElement();
				}
				foreach (GameRecord g in games)
				{
					w.WriteStartElement("game");
					w.WriteAttributeString("id", g.id.ToString(CultureInfo.InvariantCulture));
					w.WriteAttributeString("levelid", g.levelid.ToString(CultureInfo.InvariantCulture));
					w.WriteAttributeString("player", g.player);
					w.WriteAttributeString("time", g.time.ToString(CultureInfo.InvariantCulture));
					w.WriteAttributeString("answers", g.answers);
					w.WriteEndElement();
				}
				w.WriteEndElement();
			}
			File.Move(temp, dataFile, true);
		}

		private static string Field(Dictionary<string, string> fields, string name)
		{
			string value;
			return fields.TryGetValue(name, out value) ? value : "";
		}

		// Letters, digits, '-', '_' and '.' are kept; anything else becomes '_'.
		private static string SafeName(string name, string fallback)
		{
			StringBuilder safe = new StringBuilder();
			foreach (char c in name ?? "")
				safe.Append(c < 128 && (char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == '.') ? c : '_');
			string result = safe.ToString().Trim('.');
			return result == "" ? fallback : result;
		}

		private static void Reply(HttpListenerResponse response, string type, string text)
		{
			byte[] data = new UTF8Encoding(false).GetBytes(text);
			response.ContentType = type + "; charset=utf-8";
			response.ContentLength64 = data.Length;
			response.OutputStream.Write(data, 0, data.Length);
		}

		private static void SendFile(HttpListenerResponse response, string dir, string name)
		{
			string path = Path.Combine(dir, name);
			if (name == "" || name.Contains('/') || name.Contains('\\') || name == "." || name == ".." || !File.Exists(path))
			{
				response.StatusCode = 404;
				return;
			}
			byte[] data = File.ReadAllBytes(path);
			string ext = Path.GetExtension(name).ToLowerInvariant();
			response.ContentType = ext == ".xml" ? "text/xml; charset=utf-8" : ext == ".png" ? "image/png" : "application/octet-stream";
			response.ContentLength64 = data.Length;
			response.OutputStream.Write(data, 0, data.Length);
		}

		private static void ReadForm(HttpListenerRequest request, Dictionary<string, string> fields, Dictionary<string, Upload> files)
		{
			MemoryStream body = new MemoryStream();
			request.InputStream.CopyTo(body);
			byte[] data = body.ToArray();
			string type = request.ContentType ?? "";
			if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
				ReadMultipart(data, HeaderParameter(type, "boundary"), fields, files);
			else
				ReadUrlEncoded(Encoding.UTF8.GetString(data), fields);
		}

		private static void ReadUrlEncoded(string text, Dictionary<string, string> fields)
		{
			foreach (string pair in text.Split('&'))
			{
				if (pair == "")
					continue;
				int eq = pair.IndexOf('=');
				string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				string value = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
				fields[name] = value;
			}
		}

		// A part with a filename goes to files, any other part to fields; a later part of the same
		// kind and name replaces an earlier one.
		private static void ReadMultipart(byte[] data, string boundary, Dictionary<string, string> fields, Dictionary<string, Upload> files)
		{
			if (string.IsNullOrEmpty(boundary))
				return;
			byte[] first = Encoding.ASCII.GetBytes("--" + boundary);
			byte[] delimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary);
			byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
			int pos = data.AsSpan().IndexOf(first);
			if (pos < 0)
				return;
			pos += first.Length;
			while (pos + 2 <= data.Length && !(data[pos] == '-' && data[pos + 1] == '-'))
			{
				int lineEnd = data.AsSpan(pos).IndexOf((byte)'\n');
				if (lineEnd < 0)
					return;
				int start = pos + lineEnd + 1;
				int end = data.AsSpan(start).IndexOf(delimiter);
				if (end < 0)
					return;
				end += start;
				int split = data.AsSpan(start, end - start).IndexOf(headerEnd);
				if (split >= 0)
				{
					string headers = Encoding.UTF8.GetString(data, start, split);
					byte[] content = data.AsSpan(start + split + headerEnd.Length, end - start - split - headerEnd.Length).ToArray();
					string disposition = "";
					foreach (string line in headers.Split(new[] { "\r\n" }, StringSplitOptions.None))
					{
						if (line.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase))
							disposition = line;
					}
					string name = HeaderParameter(disposition, "name");
					string filename = HeaderParameter(disposition, "filename");
					if (name != null)
					{
						if (filename != null)
							files[name] = new Upload { filename = filename, data = content };
						else
							fields[name] = Encoding.UTF8.GetString(content);
					}
				}
				pos = end + delimiter.Length;
			}
		}

		// The value of a "; key=value" parameter of a header, quoted or not; null when absent.
		private static string HeaderParameter(string header, string key)
		{
			List<string> parts = new List<string>();
			StringBuilder part = new StringBuilder();
			bool quoted = false;
			foreach (char c in header)
			{
				if (c == '"')
					quoted = !quoted;
				if (c == ';' && !quoted)
				{
					parts.Add(part.ToString());
					part.Clear();
				}
				else
					part.Append(c);
			}
			parts.Add(part.ToString());
			for (int i = 1; i < parts.Count; i++)
			{
				string p = parts[i].Trim();
				int eq = p.IndexOf('=');
				if (eq < 0 || !string.Equals(p.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
					continue;
				string value = p.Substring(eq + 1).Trim();
				if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
					value = value.Substring(1, value.Length - 2);
				return value;
			}
			return null;
		}
	}
}
