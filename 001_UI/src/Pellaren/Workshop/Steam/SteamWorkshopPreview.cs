/*
 * Fetches an item's preview image as a Texture, trying a cache before downloading from Url. While
 * useFileCache is true, as it is set here and not changed in this class, the cache is one png file
 * per item id under the persistent data path. Otherwise it is a static dictionary keyed by id and
 * shared by all instances. An empty Url and a cache hit answer at once; a download answers later,
 * from the request's completed event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace Pellaren.Workshop.Steam
{
    public class SteamWorkshopPreview : IWorkshopPreview
    {
        private readonly ulong _id;
        private bool useFileCache = true;
        public string Url { get; private set; }

        /// <summary>
        /// Used only when useFileCache is false, and no entry is ever removed in this class.
        /// </summary>
        private static readonly Dictionary<ulong, Texture> PreviewCache = new Dictionary<ulong, Texture>();

        public SteamWorkshopPreview(ulong id, string url)
        {
            _id = id;
            Url = url;
        }

        public void GetTexture(Action<Texture> callback)
        {
            if (string.IsNullOrEmpty(Url))
            {
                callback(null);
                return;
            }

            var cacheDirectory = Path.Combine(Application.persistentDataPath, "previews");

            if (useFileCache)
            {
                // For example, item 123 is cached as previews/123.png.
                var fileName = Path.Combine(cacheDirectory, _id + ".png");

                if (File.Exists(fileName))
                {
                    try
                    {
                        var data = File.ReadAllBytes(fileName);
                        // The 1x1 size is a placeholder; LoadImage resizes the texture to the
                        // decoded image.
                        var texture = new Texture2D(1, 1);
                        texture.LoadImage(data);
                        callback(texture);
                        return;
                    }
                    catch (Exception e)
                    {
                        // A file that cannot be read is only logged, and execution falls through
                        // to download the image again.
                        Debug.LogError(e);
                    }
                }
            }
            else
            {
                Texture texture;
                if (PreviewCache.TryGetValue(_id, out texture))
                {
                    callback(texture);
                    return;
                }
            }

            var www = new UnityWebRequest(Url, "GET");
            var dlHandler = new DownloadHandlerBuffer();
            www.downloadHandler = dlHandler;

            // Runs later on the main thread. A network error or error status passes null to the
            // callback without caching; only exceptions are swallowed, and in that case the callback
            // is never called.
            www.SendWebRequest().completed += op =>
            {
                try
                {
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        callback(null);
                        return;
                    }

                    var data = dlHandler.data;
                    var texture = new Texture2D(1, 1);
                    texture.LoadImage(data);

                    if (useFileCache)
                    {
                        try
                        {
                            Directory.CreateDirectory(cacheDirectory);
                            // The downloaded bytes are stored as received under the .png name. A
                            // failed write is only logged, and the texture is still returned.
                            File.WriteAllBytes(Path.Combine(cacheDirectory, _id + ".png"), data);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e);
                        }
                    }
                    else
                    {
                        // Do not care about thread safetyness
                        PreviewCache[_id] = texture;
                    }

                    callback(texture);
                }
                catch
                {
                    /* Failed to load image but should not prevent other items */
                }
            };
        }
    }
}
