// Stand-in for the engine's UnityEngine.WWW: a real HTTP GET run in the background, waited on as a coroutine yield.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		readonly Task m_Task;
		byte[] m_Bytes;
		string m_Error;

		public WWW(string url)
		{
			this.url = url;
			m_Task = Task.Run(async () =>
			{
				try
				{
					using (var response = await s_Client.GetAsync(url, m_Cancel.Token))
					{
						m_Bytes = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e) { m_Error = e.Message; }
			});
		}

		public string url { get; }
		public bool isDone { get { return m_Task.IsCompleted; } }
		public string error { get { return isDone ? m_Error : null; } }
		public byte[] bytes { get { return isDone && m_Bytes != null ? m_Bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		// Headless frames outrun any network: a yield on the request waits for it, so runs repeat frame for frame.
		public override bool keepWaiting { get { m_Task.Wait(); return false; } }
		public void Dispose() { m_Cancel.Cancel(); }

		public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
	}
}
