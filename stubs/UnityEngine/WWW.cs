// Stand-in for UnityEngine.WWW: HTTP(S) requests over HttpClient (answers hold the clock, see
// Engine.Track; a self-signed certificate is trusted on the loopback address only) and synchronous file:// reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		private static HttpClient client;
		private readonly Task task;
		private byte[] data = new byte[0];
		private string failure;

		public WWW(string url)
		{
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				ReadFile(url);
				return;
			}
			task = Send(new HttpRequestMessage(HttpMethod.Get, url));
		}

		public WWW(string url, WWWForm form)
		{
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
			request.Content = new FormUrlEncodedContent(form.fields);
			task = Send(request);
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
			request.Content = new ByteArrayContent(postData);
			request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
					{
						request.Content.Headers.Remove(h.Key);
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
			}
			task = Send(request);
		}

		public bool isDone
		{
			get { return task == null || task.IsCompleted; }
		}

		public string error
		{
			get { return isDone ? failure : null; }
		}

		public byte[] bytes
		{
			get { return isDone ? data : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		public Texture2D texture
		{
			get { return Texture2D.FromImage(bytes); }
		}

		public Texture2D textureNonReadable
		{
			get { return texture; }
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		private void ReadFile(string url)
		{
			string path = url.Substring("file://".Length);
			try
			{
				data = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				failure = "Couldn't open file " + path + ": " + e.Message;
			}
		}

		private static HttpClient Client
		{
			get
			{
				if (client == null)
				{
					HttpClientHandler handler = new HttpClientHandler();
					handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => errors == SslPolicyErrors.None || message.RequestUri.IsLoopback;
					client = new HttpClient(handler);
					client.Timeout = Timeout.InfiniteTimeSpan;
				}
				return client;
			}
		}

		private Task Send(HttpRequestMessage request)
		{
			// Requests are cancelled after Engine.RequestTimeoutSeconds and report "Request
			// timeout"; Unity's WWW sets no time limit of its own.
			TimeSpan limit = TimeSpan.FromSeconds(Engine.RequestTimeoutSeconds);
			Task t = Task.Run(async delegate
			{
				try
				{
					using (CancellationTokenSource cts = new CancellationTokenSource(limit))
					using (HttpResponseMessage response = await Client.SendAsync(request, cts.Token))
					{
						byte[] body = await response.Content.ReadAsByteArrayAsync(cts.Token);
						if (!response.IsSuccessStatusCode)
						{
							failure = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
						data = body;
					}
				}
				catch (Exception e)
				{
					failure = e is TaskCanceledException ? "Request timeout" : e.Message;
				}
			});
			Engine.Track(t);
			return t;
		}
	}
}
