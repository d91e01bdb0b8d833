// Stand-in for Unity's engine API (not the engine): JsonUtility over Unity's serialized fields, through Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static partial class JsonUtility
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		};

		/// <summary>
		/// A primitive or an array is written here as a JSON value or a JSON array. Unity's ToJson
		/// writes the object's public fields instead, so it gives "{}" for these.
		/// </summary>
		public static string ToJson(object obj) => obj == null ? "" : JsonConvert.SerializeObject(obj, settings);

		public static T FromJson<T>(string json)
		{
			if (typeof(Object).IsAssignableFrom(typeof(T)))
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
			if (string.IsNullOrEmpty(json))
				return default;
			T result = JsonConvert.DeserializeObject<T>(json, settings);
			SerializedFields.FillNulls(result, 0);
			return result;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (objectToOverwrite == null)
				throw new ArgumentNullException(nameof(objectToOverwrite));
			if (!string.IsNullOrEmpty(json))
				JsonConvert.PopulateObject(json, objectToOverwrite, settings);
			SerializedFields.FillNulls(objectToOverwrite, 0);
		}

		// Unity's members: the serialized fields (engine value types: their public fields), never properties.
		sealed class FieldResolver : DefaultContractResolver
		{
			static readonly ObjectReferenceConverter references = new ObjectReferenceConverter();

			protected override List<MemberInfo> GetSerializableMembers(Type t) =>
				(t.Assembly == typeof(Object).Assembly && t.IsValueType ? t.GetFields(BindingFlags.Instance | BindingFlags.Public) : SerializedFields.Of(t)).Cast<MemberInfo>().ToList();

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				Type t = p.PropertyType;
				if (typeof(Object).IsAssignableFrom(t))
					p.Converter = references;
				else if (typeof(Object).IsAssignableFrom(t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object)))
					p.ItemConverter = references;
				return p;
			}

			protected override JsonObjectContract CreateObjectContract(Type t)
			{
				JsonObjectContract c = base.CreateObjectContract(t);
				c.MemberSerialization = MemberSerialization.Fields;
				return c;
			}
		}

		// An engine object inside the data is written as its instance id, as Unity does; reading leaves the field as it was.
		sealed class ObjectReferenceConverter : JsonConverter
		{
			public override bool CanConvert(Type t) => true;

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				writer.WriteStartObject();
				writer.WritePropertyName("instanceID");
				writer.WriteValue(value is Object o && o ? o.GetInstanceID() : 0);
				writer.WriteEndObject();
			}

			public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
			{
				reader.Skip();
				return existingValue;
			}
		}
	}
}
