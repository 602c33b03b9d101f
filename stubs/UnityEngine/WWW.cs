// Stand-in for the Unity engine's WWW: real HTTP through HttpClient, started at once and polled
// through isDone. A URL whose host is a key of EngineHost.HostMap goes to the mapped "host:port",
// or to the mapped "scheme://host:port" with that scheme.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();
		readonly Task m_task;
		byte[] m_bytes = new byte[0];
		string m_error;
		Texture2D m_texture;
		public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_task = Fetch(Map(url), postData, headers);
		}

		static string Map(string url)
		{
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri u) || !EngineHost.HostMap.TryGetValue(u.Host, out string hostPort))
				return url;
			return (hostPort.Contains("://") ? hostPort : u.Scheme + "://" + hostPort) + u.PathAndQuery;
		}

		internal static int s_pending;

		async Task Fetch(string target, byte[] postData, Dictionary<string, string> headers)
		{
			System.Threading.Interlocked.Increment(ref s_pending);
			try
			{
				HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, target);
				if (postData != null)
				{
					req.Content = new ByteArrayContent(postData);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
					foreach (KeyValuePair<string, string> h in headers)
						if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
						{
							req.Content.Headers.Remove(h.Key);
							req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
				using (HttpResponseMessage res = await s_client.SendAsync(req).ConfigureAwait(false))
				{
					m_bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					foreach (KeyValuePair<string, IEnumerable<string>> h in res.Headers.Concat(res.Content.Headers))
						responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
					if (!res.IsSuccessStatusCode)
						m_error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = e.Message;
			}
			finally
			{
				System.Threading.Interlocked.Decrement(ref s_pending);
			}
		}

		public bool isDone { get { return m_task.IsCompleted; } }
		/// <summary>
		/// Progress jumps from 0 to 1 in this stub, unlike Unity, which reports the fraction
		/// downloaded so far.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? m_error : null; } }
		public byte[] bytes { get { return isDone ? m_bytes : new byte[0]; } }
		public string text { get { return isDone ? new TextAsset(m_bytes).text : ""; } }
		public Texture2D texture
		{
			get
			{
				// One texture is made and kept for every read here, unlike Unity, which allocates
				// a new Texture2D on each access.
				if (m_texture == null)
				{
					m_texture = new Texture2D(8, 8);
					m_texture.LoadImage(bytes);
				}
				return m_texture;
			}
		}
		/// <summary>
		/// Disposing neither stops the request nor frees anything in this stub, unlike Unity, which
		/// aborts the download.
		/// </summary>
		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly StringBuilder m_body = new StringBuilder();
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
		public byte[] data { get { return Encoding.UTF8.GetBytes(m_body.ToString()); } }
		public void AddField(string fieldName, string value)
		{
			if (m_body.Length > 0)
				m_body.Append('&');
			m_body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
		}
	}
}
