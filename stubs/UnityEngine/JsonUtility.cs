// Stand-in for the Unity engine (UnityEngine): JsonUtility (through Newtonsoft.Json), and the field rules it shares with Resources.Load: public and [SerializeField] fields only, no properties; as in Unity, FromJson leaves no list, array or serializable class null.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, UnityFieldsResolver.Settings);
        }

        public static T FromJson<T>(string json)
        {
            T result = JsonConvert.DeserializeObject<T>(json, UnityFieldsResolver.Settings);
            FillEmpty(result, 0);
            return result;
        }

        /// <summary>
        /// Unity's serializer has no null list, array or serializable class: one that the json leaves
        /// out is empty (down to Unity's depth limit of 10).
        /// </summary>
        static void FillEmpty(object obj, int depth)
        {
            if (obj == null || obj is Object || depth > 10)
                return;
            if (obj is System.Collections.IList list)
            {
                foreach (object item in list)
                    FillEmpty(item, depth + 1);
                return;
            }
            for (Type t = obj.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        continue;
                    Type type = f.FieldType;
                    bool serializableClass = type.IsClass && !type.IsAbstract && !type.IsGenericType && type.Assembly != typeof(object).Assembly
                        && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type);
                    bool isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
                    if (f.GetValue(obj) == null && (type.IsArray || isList || serializableClass))
                        f.SetValue(obj, type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type, true));
                    if (type.IsArray || isList || serializableClass)
                        FillEmpty(f.GetValue(obj), depth + 1);
                }
        }
    }

    /// <summary>Serializes what Unity serializes: public and [SerializeField] instance fields (not [NonSerialized] ones), no properties.
    /// An engine object (Sprite, another asset) can only come from a string, read as its Resources path.</summary>
    internal sealed class UnityFieldsResolver : DefaultContractResolver
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            Converters = { new AssetReferenceConverter() },
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        members.Add(f);
            }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            return property;
        }

        private sealed class AssetReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // A string is read as a Resources path and the asset is loaded from it. Unity's
                // JsonUtility never loads assets from text, so this lookup happens only in this
                // stub.
                if (reader.TokenType == JsonToken.String)
                    return Resources.Load((string)reader.Value, objectType);
                reader.Skip();
                return null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // Every engine object is written as null here, unlike Unity's JsonUtility, which
                // writes an object reference as its instance ID.
                writer.WriteNull();
            }
        }
    }
}
