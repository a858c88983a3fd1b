/*
 * Reads and writes text and JSON files under a root folder, which defaults to
 * Application.persistentDataPath. It also loads local image files as textures. Objects are saved
 * with Unity's JsonUtility and loaded with Newtonsoft's JsonConvert. A missing file is reported as
 * null or default instead of an exception.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using Newtonsoft.Json;
using BraviLor.Scripts.Services;
using UnityEngine;
using UnityEngine.Networking;

namespace BraviLor.Scripts.Utilities
{
    public class FileUtility : IFileUtility
    {
        public async Task<T> LoadObjectFromLocal<T>(string fileName)
        {
            string rawJson = await LoadTextFromFile(fileName);
            // A missing file yields default(T): null for reference types.
            if (rawJson == null)
                return default;
            return JsonConvert.DeserializeObject<T>(rawJson);
        }

        public async Task<string> LoadTextFromFile(string fileName, string root = null)
        {
            root ??= Application.persistentDataPath;
            var path = root + "/" + fileName;
            if (!File.Exists(path))
                return null;
            return await File.ReadAllTextAsync(path);
        }

        public async Task SerializeAndSaveToLocalFile(object value, string fileName)
        {
            // JsonUtility serialises only fields Unity can serialise.
            await SaveTextToLocalFile(JsonUtility.ToJson(value), fileName);
        }

        public async Task SaveTextToLocalFile(string text, string fileName, string root = null)
        {
            root ??= Application.persistentDataPath;
            var path = root + "/" + fileName;

            // The folder is the part of the path before the first occurrence of the file name.
            // Example: root "/data" and "cache/list.json" give "/data/cache/", which is created if
            // absent.
            var folderPath = path.Split(Path.GetFileName(fileName))[0];
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            await File.WriteAllTextAsync(path, text);
        }

        public static async UniTask<Texture2D> LoadTexture(string path, CancellationToken cancellationToken = default)
        {
            path = "file://" + path;
            using var uwr = UnityWebRequestTexture.GetTexture(path);
            await uwr.SendWebRequest();

            // Cancellation is checked only after the request completes. In that case the
            // already-created texture is destroyed so it does not linger unowned.
            if (cancellationToken.IsCancellationRequested)
            {
                Object.Destroy(DownloadHandlerTexture.GetContent(uwr));
                return null;
            }

            // The caller owns the returned texture.
            return DownloadHandlerTexture.GetContent(uwr);
        }
    }
}
