// Stand-in for Unity's JsonUtility: public fields to and from JSON; FromJson makes the object without
// calling a constructor, as Unity does.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            var fields = new Dictionary<string, object>();
            foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) fields[f.Name] = f.GetValue(obj);
            return JsonSerializer.Serialize(fields);
        }
        public static T FromJson<T>(string json)
        {
            object obj = RuntimeHelpers.GetUninitializedObject(typeof(T));
            using JsonDocument doc = JsonDocument.Parse(json);
            foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (doc.RootElement.TryGetProperty(f.Name, out JsonElement value)) f.SetValue(obj, value.Deserialize(f.FieldType));
            return (T)obj;
        }
    }
}
