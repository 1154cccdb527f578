// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient, file:// reads, and a download cache for asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}

		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
		}

		public void AddField(string fieldName, string value)
		{
			_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}
	}

	// Yieldable: a coroutine that yields it resumes once the request is done.
	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		static int _inFlight;
		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		readonly string _url;
		volatile bool _isDone;
		byte[] _bytes = new byte[0];
		string _error;
		Dictionary<string, string> _responseHeaders = new Dictionary<string, string>();
		AssetBundle _assetBundle;
		string _cacheFile;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			_url = url;
			Interlocked.Increment(ref _inFlight);
			Task.Run(() => Run(postData, headers));
		}

		WWW(string url, string cacheFile)
		{
			_url = url;
			_cacheFile = cacheFile;
			if (File.Exists(cacheFile))
			{
				_bytes = File.ReadAllBytes(cacheFile);
				Engine.MainThreadQueue.Enqueue(() => _isDone = true);
			}
			else
			{
				Interlocked.Increment(ref _inFlight);
				Task.Run(() => Run(null, null));
			}
		}

		// Game time stands still while a request is on the wire, so that runs repeat: a frame waits (real time, bounded) for requests in flight.
		internal static void AwaitInFlight(TimeSpan limit)
		{
			DateTime end = DateTime.UtcNow + limit;
			while (Volatile.Read(ref _inFlight) > 0 && DateTime.UtcNow < end)
			{
				Thread.Sleep(1);
			}
		}

		async Task Run(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				Uri uri = new Uri(_url);
				if (uri.IsFile)
				{
					if (File.Exists(uri.LocalPath))
					{
						_bytes = File.ReadAllBytes(uri.LocalPath);
					}
					else
					{
						_error = "Couldn't open file " + uri.LocalPath;
					}
					return;
				}
				using (HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri))
				{
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> h in headers)
						{
							if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
							{
								request.Content.Headers.Remove(h.Key);
								request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
						}
					}
					using (HttpResponseMessage response = await _client.SendAsync(request, _cancel.Token))
					{
						byte[] body = await response.Content.ReadAsByteArrayAsync();
						Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						responseHeaders["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers.Concat(response.Content.Headers))
						{
							responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						}
						_responseHeaders = responseHeaders;
						_bytes = body;
						if (!response.IsSuccessStatusCode)
						{
							_error = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
						else if (_cacheFile != null)
						{
							Directory.CreateDirectory(Path.GetDirectoryName(_cacheFile));
							File.WriteAllBytes(_cacheFile, body);
						}
					}
				}
			}
			catch (Exception e)
			{
				_error = e is TaskCanceledException ? "Request timeout" : e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally
			{
				_isDone = true;
				Interlocked.Decrement(ref _inFlight);
			}
		}

		public override bool keepWaiting
		{
			get { return !_isDone; }
		}

		public string url
		{
			get { return _url; }
		}

		public bool isDone
		{
			get { return _isDone; }
		}

		/// <summary>
		/// Progress here is only 0 until the request is done and 1 after, unlike Unity, whose WWW
		/// reports fractional download progress while the request runs.
		/// </summary>
		public float progress
		{
			get { return _isDone ? 1f : 0f; }
		}

		public float uploadProgress
		{
			get { return _isDone ? 1f : 0f; }
		}

		public int bytesDownloaded
		{
			get { return _isDone ? _bytes.Length : 0; }
		}

		public string error
		{
			get { return _isDone ? _error : null; }
		}

		public byte[] bytes
		{
			get { return _isDone ? _bytes : new byte[0]; }
		}

		public string text
		{
			get { return _isDone ? Encoding.UTF8.GetString(_bytes) : ""; }
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return _isDone ? _responseHeaders : new Dictionary<string, string>(); }
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		public AudioClip audioClip
		{
			// Gives a clip that carries only a name taken from the address and no decoded audio,
			// unlike Unity, which builds the clip from the downloaded data.
			get { return new AudioClip { name = Path.GetFileNameWithoutExtension(_url) }; }
		}

		public Texture2D textureNonReadable
		{
			// Returns the same readable texture as texture, whereas Unity's version produces a
			// texture that cannot be read back from script.
			get { return texture; }
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (_assetBundle == null && _isDone && _error == null)
				{
					_assetBundle = AssetBundle.LoadFromMemory(_bytes);
				}
				return _assetBundle;
			}
		}

		public void Dispose()
		{
			if (!_isDone)
			{
				_cancel.Cancel();
			}
		}

		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s ?? "").Replace("%20", "+");
		}

		public static string UnEscapeURL(string s)
		{
			return Uri.UnescapeDataString((s ?? "").Replace("+", " "));
		}

		// As Unity's cache, keyed by the file name of the address (domain and path stripped), so Caching.IsVersionCached takes a bundle's name.
		static string CacheFile(string url, string version)
		{
			string name = Path.GetFileName((url ?? "").Split('?')[0]);
			return Path.Combine(Application.persistentDataPath, "WWWCache", name + "_" + version);
		}

		internal static bool IsCached(string url, string version)
		{
			return url != null && File.Exists(CacheFile(url, version));
		}

		internal static bool CleanCache()
		{
			string dir = Path.Combine(Application.persistentDataPath, "WWWCache");
			if (Directory.Exists(dir))
			{
				Directory.Delete(dir, true);
			}
			return true;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, CacheFile(url, version.ToString()));
		}

		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			// The crc argument is ignored in this stub, unlike Unity, which checks the bundle
			// against it and fails on a mismatch.
			return LoadFromCacheOrDownload(url, version);
		}

		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
		{
			return new WWW(url, CacheFile(url, hash.ToString()));
		}

		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc)
		{
			// The crc argument is ignored here too, with no check against the bundle.
			return LoadFromCacheOrDownload(url, hash);
		}
	}
}
