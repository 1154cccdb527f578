// Stand-in for the content CDN: serves the asset-bundle manifests and the bundles under /content/ from data/content, and adds its package list to the login's models.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Belsavel.Core;

namespace GameServer
{
	// data/content/<model key>.json: models sent at login (the package list, ContentPackages).
	// data/content/<content version>/assetBundleManifest.json: [ { "assetName", "assetPath", "bundleName", "bundleLocation" }, ... ] (AssetMetaInfo), served as the
	//   bundle "assetBundleManifest" holding assetBundleManifest.bytes; each bundleLocation is served as a bundle of blank placeholders under the assetPaths.
	// data/content/<content version>/<os>.json: { "bundles": { "<bundle>": { "dependencies": [ ... ] } } }, served as the bundle holding the AssetBundleManifest, with each bundle's hash.
	// A bundle is a zip archive, one entry an asset (see the Unity stand-in's AssetBundle). Any other file under data/content is served as it is.
	public class ContentServer
	{
		public const string PathPrefix = "/content/";
		private const string LocationManifestName = "assetBundleManifest";

		private readonly string _dir;
		private readonly Func<TextWriter> _log;

		public ContentServer(string dataDir, ServerData data, Func<TextWriter> log)
		{
			_dir = Path.Combine(dataDir, "content");
			_log = log;
			foreach (KeyValuePair<string, Belsavel.Core.Protobuf.ProtobufMessage> model in data.LoadModels("content"))
			{
				data.SystemModels[model.Key] = model.Value;
			}
			Requests = new List<string>();
		}

		// The content paths asked for, in order.
		public List<string> Requests { get; private set; }

		private class AssetEntry
		{
			public string assetName;
			public string assetPath;
			public string bundleName;
			public string bundleLocation;
		}

		// Answers a request under /content/; false for any other path.
		public bool Serve(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			if (!path.StartsWith(PathPrefix, StringComparison.Ordinal))
			{
				return false;
			}

			path = Uri.UnescapeDataString(path.Substring(PathPrefix.Length));
			byte[] body = Content(path);
			lock (Requests)
			{
				Requests.Add(path);
			}
			_log().WriteLine("[server] content " + path + (body != null ? " (" + body.Length + " bytes)" : " -> 404"));
			try
			{
				if (body == null)
				{
					context.Response.StatusCode = 404;
				}
				else
				{
					context.Response.ContentType = "application/octet-stream";
					context.Response.ContentLength64 = body.Length;
					context.Response.OutputStream.Write(body, 0, body.Length);
				}
				context.Response.Close();
			}
			catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
			{
				_log().WriteLine("[server] content " + path + ": the client went away");
			}
			return true;
		}

		public byte[] Content(string path)
		{
			if (path.Contains(".."))
			{
				return null;
			}

			string version = path.Contains('/') ? path.Substring(0, path.IndexOf('/')) : "";
			List<AssetEntry> assets = Assets(version);
			if (path == version + "/" + LocationManifestName)
			{
				Dictionary<string, AssetMetaInfo> manifest = assets.ToDictionary(a => a.assetName, a => new AssetMetaInfo(a.assetName, a.assetPath, a.bundleName, a.bundleLocation, null, null));
				using (MemoryStream bytes = new MemoryStream())
				{
#pragma warning disable SYSLIB0011
					new BinaryFormatter().Serialize(bytes, manifest);
#pragma warning restore SYSLIB0011
					return Bundle(new Dictionary<string, byte[]> { { LocationManifestName + ".bytes", bytes.ToArray() } });
				}
			}

			List<AssetEntry> bundleAssets = assets.Where(a => a.bundleLocation == path).ToList();
			if (bundleAssets.Count > 0)
			{
				return Bundle(bundleAssets.ToDictionary(a => a.assetPath, a => new byte[0]));
			}

			string file = Path.Combine(_dir, path);
			if (File.Exists(file + ".json"))
			{
				JsonObject manifest = JsonNode.Parse(File.ReadAllText(file + ".json")).AsObject();
				foreach (KeyValuePair<string, JsonNode> bundle in manifest["bundles"].AsObject())
				{
					bundle.Value["hash"] = Hash(assets.Where(a => a.bundleName == bundle.Key).Select(a => a.assetPath));
				}
				return Bundle(new Dictionary<string, byte[]> { { "AssetBundleManifest", Encoding.UTF8.GetBytes(manifest.ToJsonString()) } });
			}

			return File.Exists(file) ? File.ReadAllBytes(file) : null;
		}

		private List<AssetEntry> Assets(string version)
		{
			string file = Path.Combine(_dir, version, LocationManifestName + ".json");
			if (version.Length == 0 || !File.Exists(file))
			{
				return new List<AssetEntry>();
			}

			return JsonSerializer.Deserialize<List<AssetEntry>>(File.ReadAllText(file), new JsonSerializerOptions { IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip });
		}

		// A bundle's hash follows its assets, so a changed bundle is downloaded again.
		private static string Hash(IEnumerable<string> assetPaths)
		{
			return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(string.Join("\n", assetPaths.OrderBy(p => p, StringComparer.Ordinal))))).ToLowerInvariant();
		}

		private static byte[] Bundle(Dictionary<string, byte[]> entries)
		{
			using (MemoryStream bytes = new MemoryStream())
			{
				using (ZipArchive zip = new ZipArchive(bytes, ZipArchiveMode.Create, true))
				{
					foreach (KeyValuePair<string, byte[]> entry in entries)
					{
						using (Stream stream = zip.CreateEntry(entry.Key).Open())
						{
							stream.Write(entry.Value, 0, entry.Value.Length);
						}
					}
				}
				return bytes.ToArray();
			}
		}
	}
}
