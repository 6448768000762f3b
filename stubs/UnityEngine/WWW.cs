// Stand-in of Unity's WWW and WWWForm: a real HTTP request (made at once, blocking) that gives the
// response's text, bytes, error and a texture of the downloaded picture's size (as on the device, an
// error status leaves text and bytes empty and gives the status as the error), and a form that
// posts its fields URL-encoded. A host that a stand-in serves (Serve) is answered in process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Web;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		private static HttpClient s_Client = new HttpClient() { Timeout = TimeSpan.FromSeconds(15) };

		private static Dictionary<string, Func<Uri, byte[]>> s_ServedHosts = new Dictionary<string, Func<Uri, byte[]>>();

		private byte[] m_Bytes = new byte[0];
		private string m_Error;

		/// A stand-in answers the requests to Host: the answer's bytes, or null for none (404).
		public static void Serve(string Host, Func<Uri, byte[]> Answer)
		{
			s_ServedHosts[Host] = Answer;
		}

		public WWW(string Url) : this(Url, null, null)
		{
		}

		public WWW(string Url, byte[] PostData, Hashtable Headers)
		{
			try
			{
				Uri Address;
				Func<Uri, byte[]> Answer;
				if (Uri.TryCreate(Url, UriKind.Absolute, out Address) && s_ServedHosts.TryGetValue(Address.Host, out Answer))
				{
					m_Bytes = Answer(Address) ?? new byte[0];
					m_Error = 0 == m_Bytes.Length ? "404 Not Found" : null;
					return;
				}
				HttpRequestMessage Request = new HttpRequestMessage(null == PostData ? HttpMethod.Get : HttpMethod.Post, Url);
				if (null != PostData)
				{
					Request.Content = new ByteArrayContent(PostData);
					if (null != Headers && Headers.ContainsKey("Content-Type"))
					{
						Request.Content.Headers.TryAddWithoutValidation("Content-Type", (string)Headers["Content-Type"]);
					}
				}
				using (HttpResponseMessage Response = s_Client.Send(Request))
				{
					if (!Response.IsSuccessStatusCode)
					{
						m_Error = (int)Response.StatusCode + " " + Response.ReasonPhrase;
					}
					else
					{
						MemoryStream Body = new MemoryStream();
						Response.Content.ReadAsStream().CopyTo(Body);
						m_Bytes = Body.ToArray();
					}
				}
			}
			catch (Exception Failure)
			{
				m_Error = Failure.Message;
			}
		}

		public bool isDone
		{
			get { return true; }
		}

		public string error
		{
			get { return m_Error; }
		}

		public byte[] bytes
		{
			get { return m_Bytes; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(m_Bytes); }
		}

		// The picture's size is read from its PNG, GIF or JPEG header; anything else gives Unity's
		// 8 by 8 question-mark texture.
		public Texture2D texture
		{
			get
			{
				byte[] B = m_Bytes;
				if (B.Length >= 24 && 0x89 == B[0] && 'P' == B[1] && 'N' == B[2] && 'G' == B[3])
				{
					return new Texture2D((B[16] << 24) | (B[17] << 16) | (B[18] << 8) | B[19], (B[20] << 24) | (B[21] << 16) | (B[22] << 8) | B[23]);
				}
				if (B.Length >= 10 && 'G' == B[0] && 'I' == B[1] && 'F' == B[2])
				{
					return new Texture2D(B[6] | (B[7] << 8), B[8] | (B[9] << 8));
				}
				for (int Index = 2; B.Length >= 4 && 0xFF == B[0] && 0xD8 == B[1] && Index + 9 < B.Length;)
				{
					int Marker = B[Index + 1];
					if (Marker >= 0xC0 && Marker <= 0xCF && 0xC4 != Marker && 0xC8 != Marker && 0xCC != Marker)
					{
						return new Texture2D((B[Index + 7] << 8) | B[Index + 8], (B[Index + 5] << 8) | B[Index + 6]);
					}
					Index += 2 + ((B[Index + 2] << 8) | B[Index + 3]);
				}
				return new Texture2D(8, 8);
			}
		}

		public void Dispose()
		{
		}

		public static string EscapeURL(string Text)
		{
			return HttpUtility.UrlEncode(Text);
		}
	}

	public sealed class WWWForm
	{
		private StringBuilder m_Fields = new StringBuilder();

		public void AddField(string FieldName, string Value)
		{
			if (m_Fields.Length > 0)
			{
				m_Fields.Append('&');
			}
			m_Fields.Append(HttpUtility.UrlEncode(FieldName)).Append('=').Append(HttpUtility.UrlEncode(Value));
		}

		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(m_Fields.ToString()); }
		}

		public Hashtable headers
		{
			get
			{
				Hashtable Headers = new Hashtable();
				Headers["Content-Type"] = "application/x-www-form-urlencoded";
				return Headers;
			}
		}
	}
}
