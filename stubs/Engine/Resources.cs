// Stand-in for the engine: Resources, read from the game's Resources folder in the build output
// (.txt files as TextAssets; .json files as ScriptableObject assets naming their class), and
// JsonUtility over public and [SerializeField] fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        internal static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        internal static void Reset() => _loaded.Clear();

        public static Object Load(string path)
        {
            if (_loaded.TryGetValue(path, out var asset) && asset) return asset;
            var file = Path.Combine(Folder, path);
            if (File.Exists(file + ".txt"))
            {
                asset = new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ".txt") };
                EngineLoop.Assets.Add(asset);
            }
            else if (File.Exists(file + ".json"))
            {
                // A .json file becomes a ScriptableObject of the class named in its "class"
                // property here, while Unity loads a .json resource as a TextAsset.
                using var doc = JsonDocument.Parse(File.ReadAllText(file + ".json"));
                var type = JsonUtility.FindType(doc.RootElement.GetProperty("class").GetString());
                var so = ScriptableObject.CreateInstance(type);
                so.name = Path.GetFileName(path);
                JsonUtility.Overwrite(doc.RootElement, so);
                asset = so;
            }
            else return null;
            return _loaded[path] = asset;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static Object[] LoadAll(string path)
        {
            var dir = Path.Combine(Folder, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir).Where(f => f.EndsWith(".txt") || f.EndsWith(".json")).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(a => a != null).ToArray();
        }

        /// <summary>Inactive objects, prefabs and loaded assets too.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var go in EngineLoop.AllObjects.ToList())
            {
                if (go._destroyed) continue;
                if (go is T t) found.Add(t);
                found.AddRange(go._components.OfType<T>().Where(c => !c._destroyed));
            }
            found.AddRange(EngineLoop.Assets.OfType<T>().Where(a => a));
            return found.ToArray();
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream)) Write(writer, obj);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            using var doc = JsonDocument.Parse(json);
            return Read(doc.RootElement, type);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using var doc = JsonDocument.Parse(json);
            Overwrite(doc.RootElement, objectToOverwrite);
        }

        static IEnumerable<Type> Types(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        /// <summary>A class by its full name, or by its name alone.</summary>
        internal static Type FindType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
                .FirstOrDefault(t => t.FullName == name || t.Name == name && typeof(ScriptableObject).IsAssignableFrom(t))
            ?? throw new InvalidOperationException("No class " + name);

        /// <summary>
        /// A field whose class lacks [Serializable] is still read and written here, unlike Unity,
        /// which skips such fields.
        /// </summary>
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        yield return f;
        }

        static void Write(Utf8JsonWriter w, object value)
        {
            switch (value)
            {
                case null: w.WriteNullValue(); return;
                case string s: w.WriteStringValue(s); return;
                case bool b: w.WriteBooleanValue(b); return;
                case int i: w.WriteNumberValue(i); return;
                case float f: w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture)); return;
                case double d: w.WriteNumberValue(d); return;
                case Enum e: w.WriteNumberValue(Convert.ToInt32(e)); return;
                case Object o: w.WriteStartObject(); w.WriteNumber("instanceID", o.GetInstanceID()); w.WriteEndObject(); return;
                // Any IEnumerable, a dictionary included, is written as an array here; Unity's
                // JsonUtility serializes only arrays and List<T>.
                case IEnumerable list:
                    w.WriteStartArray();
                    foreach (var item in list) Write(w, item);
                    w.WriteEndArray();
                    return;
            }
            w.WriteStartObject();
            foreach (var f in Fields(value.GetType()))
            {
                w.WritePropertyName(f.Name);
                Write(w, f.GetValue(value));
            }
            w.WriteEndObject();
        }

        static object Read(JsonElement e, Type type)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return e.GetString();
            if (type == typeof(bool)) return e.GetBoolean();
            if (type == typeof(int)) return e.GetInt32();
            if (type == typeof(float)) return e.GetSingle();
            if (type == typeof(double)) return e.GetDouble();
            // An enum given by name as a string is accepted here too, where Unity's JsonUtility
            // reads enums only as numbers.
            if (type.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString()) : Enum.ToObject(type, e.GetInt32());
            if (type == typeof(AudioClip)) return AudioClip.Create(e.GetString(), 44100, 1, 44100, false);
            if (type.IsArray)
            {
                var items = e.EnumerateArray().Select(x => Read(x, type.GetElementType())).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var x in e.EnumerateArray()) list.Add(Read(x, type.GetGenericArguments()[0]));
                return list;
            }
            var target = Activator.CreateInstance(type, true);
            Overwrite(e, target);
            return target;
        }

        internal static void Overwrite(JsonElement e, object target)
        {
            foreach (var f in Fields(target.GetType()))
                if (e.TryGetProperty(f.Name, out var v))
                    f.SetValue(target, Read(v, f.FieldType));
        }
    }
}
