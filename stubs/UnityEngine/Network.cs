// Stand-in for UnityEngine's WWW (real HTTP through System.Net.Http, in the background, and file:// URLs read from disk, as
// the engine does; isDone when finished) and
// AssetBundle (no bundle format can be read here: CreateFromFile answers null for a missing file, an empty bundle otherwise).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly Task task;
        private byte[] data = new byte[0];
        private string failure;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, byte[] postData)
        {
            task = Task.Run(() => Fetch(url, postData));
        }

        private async Task Fetch(string address, byte[] postData)
        {
            try
            {
                if (address.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    data = File.ReadAllBytes(new Uri(address).LocalPath);
                    return;
                }
                using (HttpResponseMessage response = postData == null
                    ? await client.GetAsync(address).ConfigureAwait(false)
                    : await client.PostAsync(address, new ByteArrayContent(postData)).ConfigureAwait(false))
                {
                    data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
        }

        public bool isDone => task.IsCompleted;
        public string error => isDone ? failure : null;
        public byte[] bytes => isDone ? data : new byte[0];
        public string text => isDone ? Encoding.UTF8.GetString(data) : "";

        public void Dispose() { }
    }

    public sealed class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Null when the file is not there; a bundle's content cannot be decoded here, so it holds no assets.</summary>
        public static AssetBundle CreateFromFile(string path) => File.Exists(path) ? new AssetBundle { name = Path.GetFileNameWithoutExtension(path) } : null;

        public Object Load(string name, Type type) => assets.TryGetValue(name, out Object o) && type.IsInstanceOfType(o) ? o : null;
        public void Unload(bool unloadAllLoadedObjects) => assets.Clear();
    }
}
