/*
 * Fetches JSON content and textures from per-language web endpoints and caches both on disk,
 * switching endpoint when the app language changes. ContentService keeps one Loader per language
 * code and forwards each call to the current one; each Loader pairs a NetworkClient with a Caching
 * store in its own cache folder. Cached text is served without any request until cleared; textures
 * are saved as raw pixel data plus a JSON index and rebuilt on demand.
 */
using Newtonsoft.Json;
using SelvoRo.Common;
using SelvoRo.Localization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using SelvoRo.Login;
using Zenject;

namespace SelvoRo.Content
{
    public class ContentService
    {
        /// <summary>
        /// Keyed by language code; adding the same code twice throws from Dictionary.Add.
        /// </summary>
        private readonly Dictionary<string, Loader> loaders = new Dictionary<string, Loader>();
        private Loader currentLoader;

        /// <summary>
        /// Builds a loader for every available language up front, so each language's cache folder
        /// is created and its index files read here.
        /// </summary>
        public ContentService(LocalizationService localizationService)
        {
            foreach (var item in localizationService.AvailableLanguages)
                AddLocalization(item);

            localizationService.LocalizationChanged.AddListener(OnLocalizationChanged);
            SetCurrentLocalization(localizationService.CurrentLocalization.Code);
        }

        public void AddLocalization(string apiUrl, string contentUrl, string languageCode)
        {
            loaders.Add(languageCode, new Loader(apiUrl, contentUrl, languageCode));
        }

        public void AddLocalization(Endpoint endpoint, string languageCode)
        {
            AddLocalization(endpoint.ApiUrl, endpoint.ContentUrl, languageCode);
        }

        public void AddLocalization(LocalizationItem item)
        {
            AddLocalization(item.Endpoint, item.Code);
        }

        public void SetCurrentLocalization(string languageCode)
        {
            // An unknown code throws KeyNotFoundException and leaves the current loader unchanged.
            this.currentLoader = loaders[languageCode];
        }

        /// <summary>
        /// Uses whichever language is current at call time; a language switch while awaiting does
        /// not redirect the request.
        /// </summary>
        public Task<T> Get<T>(string url)
        {
            return currentLoader.GetItem<T>(url);
        }

        public bool HasCachedTexture(string url, bool isInFastCache)
        {
            return currentLoader.HasCachedTexture(url, isInFastCache);
        }

        /// <summary>
        /// destroyAfterLoad only matters on a network fetch, where the fresh texture is passed to
        /// Object.Destroy after caching and then returned.
        /// </summary>
        public Task<Texture2D> GetTexture(string url, bool destroyAfterLoad = false)
        {
            return this.currentLoader.LoadTexture(url, destroyAfterLoad);
        }

        public Task<string> GetActualVersion()
        {
            return currentLoader.GetActualVersion();
        }

        /// <summary>
        /// Drops cached text responses for every language; cached textures stay.
        /// </summary>
        public void ClearCachedData()
        {
            foreach (var loader in loaders.Values)
                loader.ClearCachedData();
        }

        /// <summary>
        /// Deletes and recreates each language's cache folder, dropping text and textures alike.
        /// </summary>
        public void ClearAll()
        {
            foreach (var loader in loaders.Values)
                loader.ClearAll();
        }

        private void OnLocalizationChanged(LocalizationItem newLanguage)
        {
            SetCurrentLocalization(newLanguage.Code);
        }

        /// <summary>
        /// Index entry for one cached texture, with enough metadata to rebuild a Texture2D from the
        /// raw bytes in the file named filename; texture is the in-memory copy and is never
        /// serialized.
        /// </summary>
        private class CacheTextureItem
        {
            [JsonProperty]
            public string path;
            [JsonProperty]
            public string filename;

            [JsonProperty]
            public int width;
            [JsonProperty]
            public int height;
            [JsonProperty]
            public TextureFormat format;

            [JsonIgnore]
            public Texture2D texture;
        }

        private class TextDataItem
        {
            [JsonProperty]
            public string path;
            [JsonProperty]
            public string content;
        }

        /// <summary>
        /// Disk cache for one language: two JSON index files, cache.json for textures and data.json
        /// for text, plus one raw-data file per texture.
        /// </summary>
        private class Caching
        {
            private const string textureCacheFileName = "cache.json";
            private const string textCacheFileName = "data.json";

            private string cacheFolderName;

            /// <summary>
            /// A Save called while another runs returns at once; since each Save writes both lists
            /// in full, the next one carries any later changes.
            /// </summary>
            private bool isBusy;

            private string folderPath => Path.Combine(Application.persistentDataPath, cacheFolderName);
            private string textureFilePath => Path.Combine(Application.persistentDataPath, cacheFolderName, textureCacheFileName);
            private string textFilePath => Path.Combine(Application.persistentDataPath, cacheFolderName, textCacheFileName);

            private List<CacheTextureItem> textureData = new List<CacheTextureItem>();
            private List<TextDataItem> textData = new List<TextDataItem>();
            /// <summary>
            /// Paths whose texture is being written or read right now; used to skip duplicate adds
            /// and to make readers wait.
            /// </summary>
            private List<string> busyTextures = new List<string>();
            
            public Caching(string postfix)
            {
                cacheFolderName = "cache_" + postfix;

                if (!Directory.Exists(folderPath))
                    Directory.CreateDirectory(folderPath);

                // Runs synchronously, so constructing a Caching reads both index files from disk.
                Load();
            }

            private void Load()
            {
                if (File.Exists(textureFilePath))
                    textureData = JsonConvert.DeserializeObject<List<CacheTextureItem>>(File.ReadAllText(textureFilePath));
                if (File.Exists(textFilePath))
                    textData = JsonConvert.DeserializeObject<List<TextDataItem>>(File.ReadAllText(textFilePath));
            }

            private async void Save()
            {
                if (isBusy)
                    return;

                isBusy = true;
                try
                {
                    string json = JsonConvert.SerializeObject(textureData);
                    await File.WriteAllTextAsync(textureFilePath, json);

                    json = JsonConvert.SerializeObject(textData);
                    await File.WriteAllTextAsync(textFilePath, json);
                }
                finally
                {
                    isBusy = false;
                }
                isBusy = false;
            }

            public bool HasDataItem(string item)
            {
                // Linear search by exact path; if a path was added twice, the first entry wins in
                // GetDataItem.
                return textData.Any(d => d.path == item);
            }

            /// <summary>
            /// Appends without checking for an existing entry; Loader checks HasDataItem first.
            /// </summary>
            public void AddDataItem(string path, string data)
            {
                textData.Add(new TextDataItem()
                {
                    path = path,
                    content = data
                });

                Save();
            }

            public string GetDataItem(string path)
            {
                return textData.Find(d => d.path == path)?.content;
            }

            public bool HasCachedTexture(string path, bool isInFastCache)
            {
                var item = textureData.FirstOrDefault(d => d.path == path);
                if (item == null)
                    return false;

                if (!isInFastCache)
                    return true;

                return item.texture != null;
            }

            /// <summary>
            /// Returns at once if the same path is already being added. The entry joins the index
            /// before its bytes are written, so HasCachedTexture reports it while the file is still
            /// being written.
            /// </summary>
            public async Task AddTextureItem(string path, Texture2D texture)
            {
                if (busyTextures.Contains(path))
                    return;

                busyTextures.Add(path);

                var cacheItem = new CacheTextureItem();
                cacheItem.path = path;
                cacheItem.filename = Guid.NewGuid().ToString();
                cacheItem.width = texture.width;
                cacheItem.height = texture.height;
                cacheItem.format = texture.format;

                cacheItem.texture = texture;

                textureData.Add(cacheItem);

                // GetRawTextureData reads the CPU copy, so it must run before Apply, which uploads
                // the texture and, with makeNoLongerReadable true, frees that copy.
                await File.WriteAllBytesAsync(Path.Combine(folderPath, cacheItem.filename), texture.GetRawTextureData());
                texture.Apply(false, true);
                Save();

                busyTextures.Remove(path);
            }

            /// <summary>
            /// Null for an unknown path. If the texture is not in memory and another call is
            /// working on it, this polls every millisecond until that ends and returns what is then
            /// held; otherwise it reads the raw file and rebuilds the texture with the stored size
            /// and format.
            /// </summary>
            public async Task<Texture2D> GetTextureItem(string path)
            {
                var item = textureData.Find(i => i.path == path);
                if (item == null)
                    return null;

                if (item.texture == null)
                {
                    if (busyTextures.Contains(path))
                    {
                        while (busyTextures.Contains(path))
                        {
                            await Task.Delay(1);
                        }
                    }
                    else
                    {
                        busyTextures.Add(path);

                        var data = await File.ReadAllBytesAsync(Path.Combine(folderPath, item.filename));
                        item.texture = new Texture2D(item.width, item.height, item.format, false);
                        item.texture.LoadRawTextureData(data);
                        // The rebuilt texture is made unreadable on the CPU as well, so it cannot
                        // be re-saved from memory.
                        item.texture.Apply(false, true);

                        busyTextures.Remove(path);
                    }
                }

                return item.texture;
            }

            public void ClearDataOnly()
            {
                if (File.Exists(textFilePath))
                    File.Delete(textFilePath);

                textData.Clear();
            }

            public void ClearAll()
            {
                if (Directory.Exists(folderPath))
                {
                    // Recursive delete removes both index files and every raw texture file; the
                    // folder is recreated so later writes have a target.
                    Directory.Delete(folderPath, true);
                }

                textureData.Clear();
                textData.Clear();

                Directory.CreateDirectory(folderPath);
            }
        }

        /// <summary>
        /// Pairs one endpoint's network client with that language's cache; text is served
        /// cache-first, textures disk-first, then from the network.
        /// </summary>
        private class Loader
        {
            private readonly NetworkClient client;
            private readonly Caching caching;

            [Inject]
            private LocalizationService localizationService;

            public Loader(string apiUrl, string contentUrl, string languageCode)
            {
                caching = new Caching(languageCode);
                client = new NetworkClient(apiUrl, contentUrl);
            }

            /// <summary>
            /// A cached URL is answered from disk without a request, so server changes are not seen
            /// until the cache is cleared.
            /// </summary>
            public async Task<T> GetItem<T>(string url)
            {
                if (caching.HasDataItem(url))
                    return JsonConvert.DeserializeObject<T>(caching.GetDataItem(url));

                var content = await client.Get(url);
                // Only successful responses are cached, so a failed URL is requested again on the
                // next call.
                if (content != null)
                    caching.AddDataItem(url, content);

                // A failed request gives null content, which gives the default of T.
                return content == null ? default : JsonConvert.DeserializeObject<T>(content);
            }

            public bool HasCachedTexture(string url, bool isInFastCache)
            {
                return caching.HasCachedTexture(url, isInFastCache);
            }

            /// <summary>
            /// Checks with isInFastCache false, so a texture on disk counts and is loaded into
            /// memory if needed. Only NetworkClientException, thrown for a non-OK status, becomes
            /// null; other failures propagate.
            /// </summary>
            public async Task<Texture2D> LoadTexture(string url, bool destroyAfterLoad = false)
            {
                if (caching.HasCachedTexture(url, false))
                {
                    return await caching.GetTextureItem(url);
                }
                else
                {
                    try
                    {
                        var result = await client.GetTexture(url);
                        await caching.AddTextureItem(url, result);
                        if (destroyAfterLoad)
                            UnityEngine.Object.Destroy(result);
                        return result;
                    }
                    catch (NetworkClient.NetworkClientException e)
                    {
                        Debug.LogError(e.Message);
                        return null;
                    }
                }
            }

            public Task<string> GetActualVersion()
            {
                return client.GetActualVersion();
            }

            public void ClearCachedData()
            {
                caching.ClearDataOnly();
            }

            public void ClearAll()
            {
                caching.ClearAll();
            }
        }

        /// <summary>
        /// HTTP client for one endpoint: JSON calls go to apiUrl, textures to contentUrl, and a
        /// bearer token is set as a default header on first use.
        /// </summary>
        private class NetworkClient
        {
            private readonly System.Net.Http.HttpClient client;

            private string apiUrl;
            private string contentUrl;
            /// <summary>
            /// One PlayerPrefs key per endpoint, apiUrl followed by "_token", so each language
            /// server keeps its own token.
            /// </summary>
            private string tokenKey => apiUrl + "_token";

            private bool isAuthorized => client.DefaultRequestHeaders.Authorization != null; 

            public NetworkClient(string apiUrl, string contentUrl)
            {
                this.apiUrl = apiUrl;
                this.contentUrl = contentUrl;
                this.client = new System.Net.Http.HttpClient();
            }

            /// <summary>
            /// Ensures a token first; returns the body as a string, or null for any status other
            /// than 200.
            /// </summary>
            public async Task<string> Get(string url, bool ignoreAuth = false)
            {
                if (!isAuthorized)
                    await RegisterAndUpdateToken();

                var response = await client.GetAsync(apiUrl + url);
                return await ProcessResponse(response);
            }

            /// <summary>
            /// Strings are sent as they are, other objects as JSON. It never calls
            /// RegisterAndUpdateToken, so the first sign-in post can run before authorization.
            /// </summary>
            public async Task<string> Post(string url, object data)
            {
                System.Net.Http.HttpContent content = new System.Net.Http.StringContent(data is string ? data.ToString() : JsonConvert.SerializeObject(data), System.Text.Encoding.UTF8,
                    "application/json");

                var response = await client.PostAsync(apiUrl + url, content);
                return await ProcessResponse(response);
            }

            private async Task<string> ProcessResponse(System.Net.Http.HttpResponseMessage response)
            {
                var result = await response.Content.ReadAsStringAsync();

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    Debug.LogError($"Network request error\n{response.RequestMessage.RequestUri}[{response.StatusCode}]\n{result}");
                    return null;
                }

                return result;
            }

            public async Task<Texture2D> GetTexture(string url)
            {
                if (!isAuthorized)
                    await RegisterAndUpdateToken();

                var response = await client.GetAsync(contentUrl + url);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    Debug.Log(url);
                    throw new NetworkClientException($"Texture load error\n{response.RequestMessage.RequestUri}\n[{response.StatusCode}]");
                }

                // The 1x1 size is only a start; LoadImage resizes the texture to the decoded
                // image.
                var texture = new Texture2D(1, 1);
                texture.LoadImage(await response.Content.ReadAsByteArrayAsync());
                return texture;
            }

            /// <summary>
            /// Uses the stored token for this endpoint if there is one; otherwise posts a random
            /// GUID hash to /first_signin and stores the returned token. Any exception is swallowed
            /// and leaves no Authorization header, so the next request tries again.
            /// </summary>
            private async Task RegisterAndUpdateToken()
            {
                try
                {
                    string token = PlayerPrefs.GetString(tokenKey, null);
                    if (string.IsNullOrEmpty(token))
                    {
                        var tokenRequest = new TempRegisterAndGetTokenRequest() { Hash = System.Guid.NewGuid().ToString() };
                        var response = await Post("/first_signin", tokenRequest);

                        token = JsonConvert.DeserializeObject<TokenInfo>(response).Token;
                        PlayerPrefs.SetString(tokenKey, token);
                    }

                    client.DefaultRequestHeaders.Authorization = System.Net.Http.Headers.AuthenticationHeaderValue.Parse("Bearer " + token);
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Reads the desktop field from /version; any failure, including a null body that makes
            /// deserialization throw, gives null.
            /// </summary>
            public async Task<string> GetActualVersion()
            {
                try
                {
                    var response = await Get("/version", true);
                    return JsonConvert.DeserializeObject<VersionData>(response).desktop;
                }
                catch (Exception)
                {
                    return null;
                }
            }

            public class NetworkClientException : Exception
            {
                public NetworkClientException(string message) : base(message)
                {
                }
            }
        }
    }
}
