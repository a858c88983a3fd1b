// Stand-in for Unity's UnityEngine.JsonUtility (stubs/Unity): ToJson writes the fields Unity serializes (public or [SerializeField], not properties).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        class FieldsOnly : DefaultContractResolver
        {
            /// <summary>
            /// Writes every public or [SerializeField] field, dictionaries and nested types without
            /// [Serializable] included, which Unity's serializer skips.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type t) => t
                .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                .Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization s)
            {
                var p = base.CreateProperty(m, s);
                p.Readable = p.Writable = true;
                p.Ignored = false;
                return p;
            }
        }

        static readonly JsonSerializerSettings s_Settings = new() { ContractResolver = new FieldsOnly() };

        public static string ToJson(object obj, bool prettyPrint = false) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
    }
}
