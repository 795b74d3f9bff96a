// Stand-in for the Unity engine: assets read from the data folder (Resources, AssetBundle,
// TextAsset, Texture2D, Sprite, AudioClip), AudioSource, Animator, Animation and JsonUtility.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>Reads data/Resources/&lt;path&gt;.&lt;ext&gt;; a prefab made with EngineHost.MakeAsset is found by its name.</summary>
    public static class Resources
    {
        public static Object Load(string path) => Load<Object>(path);

        public static T Load<T>(string path) where T : Object
        {
            string name = Path.GetFileName(path);
            if (EngineHost.assets.TryGetValue(name, out GameObject prefab) && prefab is T t) return t;
            return Asset.Find<T>(Path.Combine(EngineHost.AssetFolder, "Resources", Path.GetDirectoryName(path)), name);
        }
    }

    /// <summary>A folder of asset files opened as a bundle.</summary>
    public sealed class AssetBundle : Object
    {
        string folder;

        public static AssetBundle LoadFromFile(string path)
            => Directory.Exists(path) ? new AssetBundle { folder = path, name = Path.GetFileName(path.TrimEnd('/')) } : null;

        /// <summary>The asset whose file name, with or without its extension, is the name.</summary>
        public Object LoadAsset(string name) => LoadAsset<Object>(name);
        public T LoadAsset<T>(string name) where T : Object => Asset.Find<T>(folder, name);

        public Object[] LoadAllAssets() => Asset.Files(folder).Select(f => Asset.Load(f, typeof(Object))).Where(a => a != null).ToArray();

        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }

    static class Asset
    {
        internal static IEnumerable<string> Files(string folder)
            => Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>();

        internal static T Find<T>(string folder, string name) where T : Object
        {
            foreach (string f in Files(folder))
                if ((name.Equals(Path.GetFileName(f), StringComparison.OrdinalIgnoreCase)
                    || name.Equals(Path.GetFileNameWithoutExtension(f), StringComparison.OrdinalIgnoreCase))
                    && Load(f, typeof(T)) is T t) return t;
            return null;
        }

        /// <summary>Images give a blank Texture2D (or Sprite), .wav an AudioClip, anything else a TextAsset.</summary>
        internal static Object Load(string file, Type want)
        {
            string name = Path.GetFileNameWithoutExtension(file), ext = Path.GetExtension(file).ToLowerInvariant();
            byte[] bytes = File.ReadAllBytes(file);
            Object asset;
            if (ext == ".png" || ext == ".jpg")
            {
                bool png = bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
                var texture = png ? new Texture2D(BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(20))) : new Texture2D(0, 0);
                texture.name = name;
                asset = want == typeof(Sprite) ? new Sprite { name = name, texture = texture } : texture;
            }
            else if (ext == ".wav") asset = AudioClip.FromWav(name, bytes);
            else asset = new TextAsset(bytes) { name = name };
            return want.IsInstanceOfType(asset) ? asset : null;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] bytes) { data = bytes; }

        /// <summary>The file's text (a UTF-8 byte order mark is dropped).</summary>
        public string text => new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd();
        public byte[] bytes => data;

        public override string ToString() => text;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>A blank texture of a size.</summary>
    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public enum AudioType { WAV = 20 }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>A clip whose length is read from a WAV file's header; null when it is not a WAV.</summary>
        internal static AudioClip FromWav(string name, byte[] b)
        {
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF") return null;
            int rate = 0, blockAlign = 1;
            long size = 0;
            for (long i = 12; i + 8 <= b.Length;)
            {
                string id = Encoding.ASCII.GetString(b, (int)i, 4);
                long len = BitConverter.ToUInt32(b, (int)i + 4);
                if (id == "fmt " && i + 24 <= b.Length)
                {
                    rate = BitConverter.ToInt32(b, (int)i + 12);
                    blockAlign = Math.Max((int)BitConverter.ToInt16(b, (int)i + 20), 1);
                }
                else if (id == "data") size = Math.Min(len, b.Length - i - 8);
                i += 8 + len + (len & 1);
            }
            return rate > 0 ? new AudioClip { name = name, length = size / blockAlign / (float)rate } : null;
        }
    }

    /// <summary>Plays without a sound device: isPlaying is true for the clip's length in game time.</summary>
    public sealed class AudioSource : Behaviour
    {
        double until;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying => Time.now < until;

        public void Play() => until = Time.now + (clip != null ? clip.length : 0);

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) until = Math.Max(until, Time.now + clip.length);
        }

        public void Stop() => until = 0;
    }

    public class Animator : Behaviour { }

    /// <summary>Plays its clip for a short fixed time.</summary>
    public sealed class Animation : Behaviour
    {
        double until;

        public bool isPlaying => Time.now < until;

        public bool Play()
        {
            until = Time.now + 0.5;
            return true;
        }
    }

    /// <summary>JSON of public and [SerializeField] fields only (no properties, no Dictionary), as the engine writes it.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            DateParseHandling = DateParseHandling.None,
        };

        public static string ToJson(object obj) => obj == null ? "" : JsonConvert.SerializeObject(obj, settings);

        /// <summary>Fields absent from the text keep their initial values; empty text gives null.</summary>
        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonConvert.DeserializeObject<T>(json, settings);

        sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(Ser.Field));
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                p.ValueProvider = new Filled((FieldInfo)member);
                return p;
            }
        }

        /// <summary>Writes a null string, list or plain object as an empty one, as the engine does.</summary>
        sealed class Filled : IValueProvider
        {
            readonly FieldInfo field;

            public Filled(FieldInfo field) { this.field = field; }

            public void SetValue(object target, object value) => field.SetValue(target, value);

            public object GetValue(object target)
            {
                object v = field.GetValue(target);
                Type t = field.FieldType;
                if (v != null || typeof(Object).IsAssignableFrom(t)) return v;
                return t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t, true);
            }
        }
    }

    /// <summary>What the engine serializes (JsonUtility, Instantiate).</summary>
    static class Ser
    {
        /// <summary>Public or [SerializeField], not static, readonly or [NonSerialized], of a serializable type.</summary>
        internal static bool Field(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))
            && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Type(f.FieldType);

        internal static bool Type(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Type(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Type(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true;
        }
    }
}
