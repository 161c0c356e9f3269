// Stand-in for UnityEngine.WWW: downloads text from an http:// address through HttpClient (which
// honours the machine's HTTP_PROXY setting) or reads a file:// address. As in the player, the result is
// handed over between frames: a download started in frame N is in progress during frame N+1 and done
// from frame N+2 (that frame waits for the request to finish if it has not yet).
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed partial class WWW : IWaitable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task<string> download;
		readonly int startFrame;
		string failure;

		public WWW(string url)
		{
			startFrame = UnityHost.frameCount;
			download = Fetch(url);
		}

		async Task<string> Fetch(string url)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					string path = Uri.UnescapeDataString(url.Substring("file://".Length));
					if (File.Exists(path))
						return File.ReadAllText(path);
					failure = "Couldn't open file " + path;
					return string.Empty;
				}
				using (HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false))
				{
					if (response.IsSuccessStatusCode)
						return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			return string.Empty;
		}

		public bool isDone
		{
			get
			{
				if (UnityHost.frameCount < startFrame + 2)
					return false;
				download.Wait();
				return true;
			}
		}
		public float progress { get { return isDone ? 1f : 0f; } }
		/// <summary>Null on success, else what went wrong (e.g. "404 Not Found").</summary>
		public string error { get { return isDone ? failure : null; } }
		public string text { get { return isDone ? download.Result : string.Empty; } }
		bool IWaitable.keepWaiting { get { return !isDone; } }
	}
}
