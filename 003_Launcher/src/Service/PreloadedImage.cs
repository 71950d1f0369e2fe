/*
 * Resolves an image address string into an object WPF can display. It first looks for a
 * DrawingImage in the icon resource dictionary whose path comes from settings, then in a cache of
 * downloaded bitmaps, then downloads synchronously when the address is an absolute URI. A
 * successful download is cached by URL. An address that matches nothing, or fails to download,
 * leaves Image null.
 */
using Launcher.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Launcher.Service
{
    public class PreloadedImage
    {
        readonly object _image;
        /// <summary>
        /// This cache is static, shared by every instance, and keyed by the exact address string.
        /// </summary>
        static readonly Dictionary<string, object> _cache = new Dictionary<string, object>();

        public object Image => _image;

        public PreloadedImage(string address)
        {
            _image = null;

            if (address == null)
                return;

            // The dictionary is loaded again on every construction; a missing key or a resource
            // that is not a DrawingImage falls through to the cache.
            DrawingImage rimage = new ResourceDictionary { Source = new Uri(Settings.Default.Launcher_IconsResource_Path) }[address] as DrawingImage;
            if (rimage != null)
            {
                _image = rimage;
                return;
            }

            if (_cache.TryGetValue(address, out object cache))
            {
                _image = cache;
                return;
            }

            // Relative paths and other strings leave Image null.
            if (Uri.IsWellFormedUriString(address, UriKind.Absolute))
                _image = DownloadImage(address);
        } // PreloadedImage

        static async Task<BitmapImage> DownloadImageDirtyAsync(string url)
        {
            try
            {
                using (var client = new System.Net.Http.HttpClient())
                {
                    var data = await client.GetByteArrayAsync(url).ConfigureAwait(false);
                    using (var stream = new MemoryStream(data))
                    {
                        var img = new BitmapImage();
                        img.BeginInit();
                        // OnLoad reads the whole stream during EndInit, so the stream can be
                        // disposed right after.
                        img.CacheOption = BitmapCacheOption.OnLoad;
                        img.StreamSource = stream;
                        img.EndInit();       // dùng được vì đã BeginInit
                        img.Freeze();        // cho phép dùng từ UI thread KHÁC
                        // The indexer replaces any entry already stored for this URL.
                        _cache[url] = img;
                        return img;
                    }
                }
            }
            catch
            {
                // Any network or decode failure yields null.
                return null;
            }
        }

        /// <summary>
        /// This blocks the calling thread for the whole download, and the bitmap is not frozen, so
        /// it is tied to the thread that created it.
        /// </summary>
        static BitmapImage DownloadImage(string url)
        {
            try
            {
                using WebClient Download = new WebClient();
                var data = Download.DownloadData(url);
                BitmapImage img = new BitmapImage();
                using (var myStream = new MemoryStream(data))
                {
                    img.BeginInit();
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.StreamSource = myStream;
                    img.EndInit();
                }
                _cache.Add(url, img);
                return img;
            }
            catch (Exception)
            {
            }
            return null;
        } // DownloadImage
    } // PreloadedImage
}
