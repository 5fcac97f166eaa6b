// Stand-in for the Unity engine's WWW, UnityEngine.Networking (UnityWebRequest, DownloadHandlerBuffer)
// and JsonUtility. Requests read local files and file:// URLs for real, at once; a missing file, or
// any other address (this machine has no network), gives an error and empty text.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone => true;
    }

    public sealed class WWW : IDisposable
    {
        readonly string url;

        public WWW(string url)
        {
            this.url = url;
            bytes = LocalFile.Read(url, out _) ?? new byte[0];
        }

        public bool isDone => true;
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes);

        /// <summary>
        /// Reads the length of a PCM WAV file from its header; other data gives an empty clip.
        /// </summary>
        public AudioClip GetAudioClip()
        {
            int channels = 0, frequency = 0, bits = 0, dataSize = 0;
            if (bytes.Length >= 12 && Encoding.ASCII.GetString(bytes, 0, 4) == "RIFF" && Encoding.ASCII.GetString(bytes, 8, 4) == "WAVE")
            {
                for (int at = 12; at + 8 <= bytes.Length; at += 8 + BitConverter.ToInt32(bytes, at + 4))
                {
                    string chunk = Encoding.ASCII.GetString(bytes, at, 4);
                    if (chunk == "fmt ")
                    {
                        channels = BitConverter.ToInt16(bytes, at + 10);
                        frequency = BitConverter.ToInt32(bytes, at + 12);
                        bits = BitConverter.ToInt16(bytes, at + 22);
                    }
                    else if (chunk == "data")
                    {
                        dataSize = BitConverter.ToInt32(bytes, at + 4);
                    }
                }
            }
            if (channels == 0 || bits == 0)
            {
                Debug.LogWarning("Not a WAV file: " + url);
            }
            int samples = channels == 0 || bits == 0 ? 0 : dataSize / (channels * bits / 8);
            return AudioClip.Create(Path.GetFileNameWithoutExtension(url), samples, channels, frequency, false);
        }

        public void Dispose()
        {
        }
    }

    static class LocalFile
    {
        internal static byte[] Read(string url, out string error)
        {
            string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            error = path.Contains("://") ? "Cannot connect to destination host" : !File.Exists(path) ? "Cannot open file " + path : null;
            return error == null ? File.ReadAllBytes(path) : null;
        }
    }

    /// <summary>
    /// Writes and reads the public fields of an object as JSON; properties are left out.
    /// </summary>
    public static class JsonUtility
    {
        /// <summary>
        /// IncludeFields brings in public fields only, so a private field marked SerializeField is
        /// left out here, while Unity's JsonUtility writes and reads it.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    info =>
                    {
                        foreach (JsonPropertyInfo property in info.Properties.Where(p => p.AttributeProvider is PropertyInfo).ToList())
                        {
                            info.Properties.Remove(property);
                        }
                    }
                }
            }
        };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes = new byte[0];

        public string text => System.Text.Encoding.UTF8.GetString(bytes);
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        readonly string url;

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public DownloadHandler downloadHandler { get; set; }
        string error;

        public bool isNetworkError => error != null;
        /// <summary>
        /// Here this is always false, since no HTTP server ever answers; in Unity it is true when
        /// the response code shows an HTTP error.
        /// </summary>
        public bool isHttpError => false;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            byte[] bytes = LocalFile.Read(url, out string failure);
            error = failure;
            if (downloadHandler != null && bytes != null)
            {
                downloadHandler.bytes = bytes;
            }
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose()
        {
        }
    }
}
