using System.Collections;

namespace EndGamesAPIModels
{
	/// <summary>
	/// A call of an API function: its query parameters, its post data, whether its answer may come
	/// from the cache, and the answer once it has arrived.
	/// </summary>
	public class EndApiRequest
	{
		public string Function;
		public Hashtable Parameters;
		public Hashtable PostData;
		public bool UseCache;
		public string Response = string.Empty;

		public EndApiRequest(string Function, Hashtable Parameters) : this(Function, Parameters, null, false)
		{
		}

		public EndApiRequest(string Function, Hashtable Parameters, Hashtable PostData) : this(Function, Parameters, PostData, false)
		{
		}

		public EndApiRequest(string Function, Hashtable Parameters, Hashtable PostData, bool UseCache)
		{
			this.Function = Function;
			this.Parameters = Parameters;
			this.PostData = PostData;
			this.UseCache = UseCache;
		}

		public T Deserialize<T>()
		{
			return JsonFx.Json.JsonReader.Deserialize<T>(Response);
		}
	}
}
