// Stand-in for the dialogue system's save system (PixelCrushers): JSON of the public and
// [SerializeField] fields of [Serializable] classes, as the engine's JSON utility writes them (engine
// objects are not written), and the enabled Savers recorded into one saved game and applied back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using StandIn;
using UnityEngine;

namespace PixelCrushers
{
    public abstract class Saver : MonoBehaviour
    {
        [SerializeField] private string m_key;
        public string key { get => string.IsNullOrEmpty(m_key) ? name : m_key; set => m_key = value; }

        public virtual void Awake() { }
        public virtual void Start() { }
        public virtual void OnEnable() => SaveSystem.savers.Add(this);
        public virtual void OnDisable() => SaveSystem.savers.Remove(this);
        public abstract string RecordData();
        public abstract void ApplyData(string s);
    }

    [Serializable]
    public class SaveRecord
    {
        public string key;
        public string data;
    }

    [Serializable]
    public class SavedGameData
    {
        public List<SaveRecord> records = new List<SaveRecord>();
        public string GetData(string key) => records.FirstOrDefault(r => r.key == key)?.data;
    }

    public static class SaveSystem
    {
        internal static readonly List<Saver> savers = new List<Saver>();
        public static event Action saveDataApplied;

        static SaveSystem() => Player.AfterReset += () => { savers.Clear(); saveDataApplied = null; };

        public static SavedGameData RecordSavedGameData()
        {
            var data = new SavedGameData();
            foreach (var saver in savers.ToList()) data.records.Add(new SaveRecord { key = saver.key, data = saver.RecordData() });
            return data;
        }

        public static void ApplySavedGameData(SavedGameData data)
        {
            foreach (var saver in savers.ToList())
            {
                var s = data.GetData(saver.key);
                if (s != null) saver.ApplyData(s);
            }
            saveDataApplied?.Invoke();
        }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>
        /// A list or array passed in directly becomes a JSON array here, while the engine's JSON
        /// utility writes no top-level array.
        /// </summary>
        public static string Serialize(object data) => ToNode(data)?.ToJsonString(options) ?? "";

        public static T Deserialize<T>(string s, T data = default)
        {
            if (string.IsNullOrEmpty(s)) return data;
            return (T)Fill(JsonNode.Parse(s), typeof(T), data);
        }

        static JsonNode ToNode(object value)
        {
            switch (value)
            {
                case null: return null;
                case UnityEngine.Object _: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(Convert.ToInt32(e));
                case float f: return JsonValue.Create(f);
                case double d: return JsonValue.Create(d);
                case IConvertible c when value.GetType().IsPrimitive: return JsonValue.Create(Convert.ToInt64(c));
                case IList list:
                    var array = new JsonArray();
                    foreach (var item in list) array.Add(ToNode(item));
                    return array;
            }
            var obj = new JsonObject();
            foreach (var f in Cloner.SerializedFields(value.GetType()))
            {
                if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)) continue;
                // As the engine's JSON utility does, a null string, list or class is written empty.
                var fieldValue = f.GetValue(value) ?? (f.FieldType == typeof(string) ? "" : f.FieldType.IsArray
                    ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType, true));
                obj[f.Name] = ToNode(fieldValue);
            }
            return obj;
        }

        static object Fill(JsonNode node, Type type, object existing)
        {
            if (node == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return node.GetValue<string>();
            if (type == typeof(bool)) return node.GetValue<bool>();
            if (type.IsEnum) return Enum.ToObject(type, node.GetValue<int>());
            if (type.IsPrimitive) return Convert.ChangeType(node.GetValue<double>(), type, CultureInfo.InvariantCulture);
            if (node is JsonArray array)
            {
                var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = array.Select(item => Fill(item, elementType, null)).ToList();
                if (type.IsArray)
                {
                    var result = Array.CreateInstance(elementType, items.Count);
                    for (int i = 0; i < items.Count; i++) result.SetValue(items[i], i);
                    return result;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            var target = existing ?? Activator.CreateInstance(type, true);
            var obj = (JsonObject)node;
            foreach (var f in Cloner.SerializedFields(target.GetType()))
            {
                if (obj.TryGetPropertyValue(f.Name, out var fieldNode) && !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(target, Fill(fieldNode, f.FieldType, null));
            }
            return target;
        }
    }
}
