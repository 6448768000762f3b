// Stand-in of the JsonFx JSON library (JsonReader, JsonWriter, JsonIgnore), handing on to
// Newtonsoft.Json: public fields and properties are read and written, those marked JsonIgnore
// are left out.
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class JsonIgnoreAttribute : Attribute
	{
	}

	internal sealed class JsonFxContractResolver : DefaultContractResolver
	{
		internal static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
		{
			ContractResolver = new JsonFxContractResolver(),
			DateParseHandling = DateParseHandling.None,
		};

		protected override JsonProperty CreateProperty(MemberInfo Member, MemberSerialization MemberSerialization)
		{
			JsonProperty Property = base.CreateProperty(Member, MemberSerialization);
			Property.Ignored |= Member.IsDefined(typeof(JsonIgnoreAttribute), true);
			return Property;
		}
	}

	public class JsonReader
	{
		public static T Deserialize<T>(string Value)
		{
			return JsonConvert.DeserializeObject<T>(Value, JsonFxContractResolver.s_Settings);
		}
	}

	public class JsonWriter
	{
		public static string Serialize(object Value)
		{
			return JsonConvert.SerializeObject(Value, JsonFxContractResolver.s_Settings);
		}
	}
}
