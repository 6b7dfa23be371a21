// Stand-in for UnityEngine's WWW (Unity engine, not available outside Unity): real HTTP (GET, or POST with a body) through System.Net.Http, started at construction.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		volatile bool m_Done;
		byte[] m_Bytes;
		string m_Error;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			HttpRequestMessage q = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) q.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers)
					if (!q.Headers.TryAddWithoutValidation(h.Key, h.Value) && q.Content != null) q.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage r = await s_Client.SendAsync(q, m_Cancel.Token))
					{
						m_Bytes = await r.Content.ReadAsByteArrayAsync(m_Cancel.Token);
						if (!r.IsSuccessStatusCode) m_Error = (int)r.StatusCode + " " + r.ReasonPhrase;
					}
				}
				catch (Exception e) { m_Error = e.GetBaseException().Message; }
				m_Done = true;
			});
		}

		public bool isDone { get { return m_Done; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public string text { get { return m_Done && m_Bytes != null ? System.Text.Encoding.UTF8.GetString(m_Bytes) : ""; } }
		public AssetBundle assetBundle { get { return m_Done && m_Error == null ? new AssetBundle() : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : null; } }
		/// <summary>
		/// Progress is only 0 or 1 in this stub, while Unity reports a fraction between them as the
		/// download runs.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }

		public Texture2D textureNonReadable
		{
			get
			{
				byte[] b = m_Bytes;
				bool png = m_Done && b != null && b.Length > 24 && b[1] == 'P' && b[2] == 'N';
				return new Texture2D(png ? b[18] << 8 | b[19] : 8, png ? b[22] << 8 | b[23] : 8, TextureFormat.RGB565, false);
			}
		}

		/// <summary>
		/// Empty in this stub, unlike Unity, which replaces the texture's contents with the
		/// downloaded image.
		/// </summary>
		public void LoadImageIntoTexture(Texture2D tex) { }
		public void Dispose() { m_Cancel.Cancel(); }
	}
}
