/*
 * Downloads and installs an Alpha or Beta build of the trading app, then reports progress, log
 * lines and the result through events. The constructor picks one info URL per build by probing
 * candidates. StartDownload runs DownloadAndInstallInternal on the thread pool. That method reads
 * an XML version file, buffers the archive in memory, saves it under DownloadDirectory and
 * extracts it into the build's own folder. It then copies an optional extra file and checks that
 * the executable exists. Progress goes through one Progress<T> instance, so handlers run on the
 * thread that built the downloader.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;

namespace Launcher.AlphaBetaController
{
    /// <summary>
    /// Провайдер загрузки специальных версий CScalp Alpha или Beta 
    /// </summary>
    public class SpecialVersionDownloader
    {
        /// <summary>
        /// Обработчик события записи лога
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="message">Сообщение</param>
        public delegate void OnLogHandler(object sender, string message);

        /// <summary>
        /// Событие при обновлении загружаемых данных
        /// </summary>
        public event OnDownloadProgressHandler OnDownloadProgress
        {
            // The public events only forward to private events, so this class can raise them
            // itself while outside code can just subscribe and unsubscribe.
            add { OnDownloadProgressInternal += value; }
            remove { OnDownloadProgressInternal -= value; }
        }

        /// <summary>
        /// Событие при завершении загрузки
        /// </summary>
        public event OnDownloadCompleteHandler OnDownloadComplete
        {
            add { OnDownloadCompleteInternal += value; }
            remove { OnDownloadCompleteInternal -= value; }
        }

        /// <summary>
        /// Событие записи лога
        /// </summary>
        public OnLogHandler OnLog;

        /// <summary>
        /// ProgressReporter загрузки
        /// </summary>
        private readonly Progress<DownloadProgressInfo> ProgressReporter;

        /// <summary>
        /// Raised by ReportProgress(DownloadProgressInfo) and at the end of
        /// DownloadAndInstallInternal; null-conditional invokes make a missing subscriber harmless.
        /// </summary>
        private event OnDownloadProgressHandler OnDownloadProgressInternal;
        private event OnDownloadCompleteHandler OnDownloadCompleteInternal;

        /// <summary>
        /// HttpClient загрузки
        /// </summary>
        private readonly HttpClient HttpClient = new HttpClient();

        /// <summary>
        /// Директория загрузки
        /// </summary>
        private readonly string DownloadDirectory;

        /// <summary>
        /// Адрес файла информации о версии Alpha/Beta
        /// </summary>
        private readonly string AlphaUrl;

        /// <summary>
        /// Beta counterpart of AlphaUrl, picked once in the constructor and never changed
        /// afterwards.
        /// </summary>
        private readonly string BetaUrl;

        /// <summary>
        /// Путь в файловой системе где расположен исполняемый файл Alpha, Beta
        /// </summary>
        private readonly string AlphaCS_Exe_Directory;

        /// <summary>
        /// Beta counterpart of AlphaCS_Exe_Directory; both are the extraction targets and the
        /// places CheckSpecialFileExists looks for the executable.
        /// </summary>
        private readonly string BetaCS_Exe_Directory;

        /// <summary>
        /// Путь к дополнительному файлу
        /// </summary>
        private readonly string GlobalAdditionalCs;

        /// <summary>
        /// Конструктор провайдера загрузки Альфа/Бета версий
        /// </summary>
        /// <param name="download_dir">Директория загрузки</param>
        public SpecialVersionDownloader(string download_dir, string gw_beta_cs, string gw_alpha_cs, string glob_path)
        {
            // glob_path may be null or point to a missing file; DownloadAndInstallInternal then
            // skips the extra-file copy.
            DownloadDirectory = download_dir;
            GlobalAdditionalCs = glob_path;

            // Progress<T> captures the SynchronizationContext current at construction, so every
            // report is posted back to the constructing thread.
            ProgressReporter = new Progress<DownloadProgressInfo>(ReportProgress);

            // Relative to the process working directory, which is not necessarily the folder the
            // launcher executable lives in.
            BetaCS_Exe_Directory = Path.Combine(Environment.CurrentDirectory, Properties.Settings.Default.CScalpBeta_SubdirName);
            AlphaCS_Exe_Directory = Path.Combine(Environment.CurrentDirectory, Properties.Settings.Default.CScalpAlpha_SubdirName);

            var alpha_urls = gw_alpha_cs.ExUnpackFileFTP();
            var beta_urls = gw_beta_cs.ExUnpackFileFTP();

            // When the unpacked gateway value yields null, the semicolon-separated list from
            // settings is used, and empty segments between separators are dropped.
            if (alpha_urls == null)
                alpha_urls = Launcher.Properties.Settings.Default.CScalpAlpha_InfoUrls.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

            if (beta_urls == null)
                beta_urls = Launcher.Properties.Settings.Default.CScalpBeta_InfoUrls.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);


            // Running the probe on the thread pool and blocking on it avoids awaiting on the
            // caller's context. Each list can hold the constructor for about 3 seconds per failing
            // candidate.
            AlphaUrl = Task.Run(() => DownloadUrlSelectAsync(alpha_urls)).GetAwaiter().GetResult();
            BetaUrl = Task.Run(() => DownloadUrlSelectAsync(beta_urls)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Expects a non-empty array. It probes every entry but the last and returns the first that
        /// answers 200 OK. The last entry is the unprobed fallback: for [a, b, c] where a times out
        /// and b answers 404, the result is c.
        /// </summary>
        private async Task<string> DownloadUrlSelectAsync(string[] a)
        {
            string result = a[a.Length - 1];
            for (int i = 0; i < a.Length - 1; i++)
            {
                var url = a[i];
                try
                {
                    // Each probe is cancelled after 3000 ms; the resulting cancellation exception
                    // lands in the catch below and the loop moves to the next candidate.
                    using (var cts = new CancellationTokenSource(3000))
                    {
                        using var response = await HttpClient.GetAsync(url, cts.Token);
                        // Only an exact 200 selects a URL; any other status, even another 2xx
                        // code, is logged and skipped.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            WriteLog($"N{i} url status is {response.StatusCode} - select");
                            result = url;
                            break;
                        }
                        else
                        {
                            WriteLog($"N{i} url status is {response.StatusCode}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteLog($"Error while checking N{i} url; {ex}");
                }
            }
            return result;
        }

        /// <summary>
        /// отправка репорта прогресса
        /// </summary>
        /// <param name="percent">процент выполнения</param>
        /// <param name="message">сообщение</param>
        public void ReportProgress(int percent, string message)
        {
            // Same channel as the download progress: ProgressReporter posts to the thread that built the
            // downloader (the UI thread in the launcher), without needing the WPF Application.
            ((IProgress<DownloadProgressInfo>)ProgressReporter).Report(new DownloadProgressInfo(percent, message));
        }

        /// <summary>
        /// Начать загрузку
        /// </summary>
        /// <param name="type_app">тип загрузки</param>
        /// <param name="token">токен отмены</param>
        /// <returns></returns>
        public async Task StartDownload(DownloadAppType type_app, CancellationToken token = new CancellationToken())
        {
            try
            {
                // The token is passed both to Task.Run and to the worker, so a cancellation before
                // the task starts also surfaces as OperationCanceledException here.
                await Task.Run(() => DownloadAndInstallInternal(type_app, ProgressReporter, token), token);
            }
            catch (Exception ex)
            {
                WriteLog(ex.ToString());
                // Cancellation is logged but raises no completion event; any other failure raises
                // OnDownloadComplete with false and an empty path.
                if (!(ex is OperationCanceledException))
                    OnDownloadCompleteInternal?.Invoke(false, string.Empty);
            }
        }

        /// <summary>
        /// Внутренняя задача загрузки
        /// </summary>
        /// <param name="type_app">тип приложения</param>
        /// <param name="progressReporter">прогресс заргузки</param>
        /// <param name="cancellationToken">токен отмены</param>
        /// <returns></returns>
        private async Task DownloadAndInstallInternal(DownloadAppType type_app, IProgress<DownloadProgressInfo> progressReporter, CancellationToken cancellationToken = default)
        {
            string url_xml = string.Empty;
            string _targetDirectory = string.Empty;
            string type = string.Empty;

            // Only the two special types are mapped; any other value leaves the URL empty, so the
            // request below fails and StartDownload reports failure.
            switch (type_app)
            {
                case DownloadAppType.BetaCS:
                    url_xml = BetaUrl;
                    _targetDirectory = BetaCS_Exe_Directory;
                    type = "beta";
                    break;

                case DownloadAppType.AlphaCS:
                    url_xml = AlphaUrl;
                    _targetDirectory = AlphaCS_Exe_Directory;
                    type = "alpha";
                    break;
            }

            // The info file is fetched without the cancellation token, so cancelling only takes
            // effect from the file download onward.
            string result = await HttpClient.GetStringAsync(url_xml);

            Version Version = new Version("0.0.0.0");
            string url = string.Empty;

            XmlDocument XMLversion = new XmlDocument();
            XMLversion.LoadXml(result);

            // Expects a root element item with version and url children; a missing element yields
            // null here and the member access throws, which ends as a failed download.
            XmlNode xn = XMLversion["item"];
            Version = new Version(xn["version"].InnerText);

            url = xn["url"].InnerText;

            string version = $"{Version.Major}.{Version.Minor}.{Version.Build}";

            string filename_folder = $"CScalp v{version} {type}";

            // The header-only request supplies size and extension; a non-success status makes it
            // return null, which is turned into an exception.
            var response = await GetRemoteFileInfoAsync(url, cancellationToken) ?? throw new HttpRequestException("No file at " + url);

            // With version 1.2.3, type beta and a zip response, the archive is saved as a name
            // ending in _1.2.3_beta.zip. It stays in DownloadDirectory after extraction.
            string filepath = Path.Combine(DownloadDirectory, $"CScalp_{version}_{type}{response.Extension}");
            // A missing Content-Length header gives a total of 0 for progress reporting; the
            // buffered stream is disposed once it is written to disk.
            using (var memory_stream = await DownloadFileWithProgressAsync(response.Size ?? 0, url, filename_folder, progressReporter, cancellationToken))
            {
                await SaveStreamToFileAsync(memory_stream, filepath, cancellationToken);
            }

            // ZipFile.OpenRead only reads zip archives, so a file saved with a .rar extension
            // throws here; the archive stays open until the method returns.
            using var zip_archive = ZipFile.OpenRead(filepath);
            var unpackedFiles = zip_archive.Entries;

            int progress = 0;

            ReportProgress(progress, "Unpacking an update to get hashsum");
            WriteLog("Starting unpacking an update and get hashsum from file");

            // Appending the separator makes the prefix test exact: with root C:\App\Beta\, a path
            // under C:\App\Beta2 no longer matches.
            string targetRoot = Path.GetFullPath(_targetDirectory);
            if (!targetRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                targetRoot += Path.DirectorySeparatorChar;

            foreach (ZipArchiveEntry entry in unpackedFiles)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Percentage of entries handled, by position: the 2nd of 4 entries gives (1 + 1) *
                // 100 / 4 = 50, and the last always gives 100.
                progress = (unpackedFiles.IndexOf(entry) + 1) * 100 / unpackedFiles.Count;
                ReportProgress(progress, entry.FullName);

                // Entry names containing ".." or rooted paths resolve outside the target, and the
                // check below skips them instead of writing there.
                string destinationPath = Path.GetFullPath(Path.Combine(_targetDirectory, entry.FullName));

                if (!destinationPath.StartsWith(targetRoot, StringComparison.OrdinalIgnoreCase))
                {
                    WriteLog("Skipping archive entry outside of target directory: " + entry.FullName);
                    continue;
                }

                // Entries that IsDirectory reports as directories produce nothing here; folders
                // are created on demand from the parent of each file entry.
                if (!entry.IsDirectory())
                {
                    new FileInfo(destinationPath).Directory?.Create();

                    // FileMode.Create overwrites any existing file of the same name, so extracting
                    // over an earlier install replaces its files.
                    using (var f = File.Open(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    using (var entryStream = entry.Open())
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        // The whole entry is buffered in memory before writing, so peak memory
                        // grows with the largest entry.
                        entryStream.CopyTo(memoryStream);
                        byte[] bytes = memoryStream.ToArray();
                        f.Write(bytes, 0, bytes.Length);
                        f.SetLength(f.Position);
                    }
                    // Keeps the archive's timestamp on disk; DateTimeOffset.DateTime drops the
                    // offset and the value is set as local time.
                    File.SetLastWriteTime(destinationPath, entry.LastWriteTime.DateTime);
                }
            }

            // доп файлы
            if (!String.IsNullOrEmpty(GlobalAdditionalCs) && File.Exists(GlobalAdditionalCs))
            {
                string file_name = new FileInfo(GlobalAdditionalCs).Name;
                string destFile = Path.Combine(_targetDirectory, file_name);
                // The extra file is copied only when absent, so a copy already in the target
                // folder is left as it is.
                if (!File.Exists(destFile))
                {
                    File.Copy(GlobalAdditionalCs, destFile);
                }
            }

            // Success means only that the configured executable exists in the target folder after
            // extraction, not that every entry was written.
            bool fileExists = CheckSpecialFileExists(type_app, out string spec_ver_path);

            // The completion event fires on the worker thread, not through ProgressReporter, so
            // handlers that touch UI must marshal themselves.
            OnDownloadCompleteInternal?.Invoke(fileExists, spec_ver_path);
        }

        /// <summary>
        /// Записать сообщение в лог
        /// </summary>
        /// <param name="message">сообщение</param>
        private void WriteLog(string message)
        {
            OnLog?.Invoke(this, message);
        }

        /// <summary>
        /// Скачать файл с сервера
        /// </summary>
        /// <param name="downloadSize">размер файла</param>
        /// <param name="url">ссылка</param>
        /// <param name="displayFileName">отображаемое имя файла</param>
        /// <param name="progress">прогресс</param>
        /// <param name="cancellationToken">токен отмены</param>
        /// <returns></returns>
        private async Task<MemoryStream> DownloadFileWithProgressAsync(double downloadSize, string url, string displayFileName, IProgress<DownloadProgressInfo> progress, CancellationToken cancellationToken = default)
        {
            try
            {
                // Headers-only completion lets the body be read in chunks below; this GET repeats
                // the request made in GetRemoteFileInfoAsync.
                var responseMessage = await HttpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                var memoryStream = new MemoryStream();
                if (!responseMessage.IsSuccessStatusCode)
                {
                    throw new HttpRequestException("No file at " + url, null, responseMessage.StatusCode);
                }

                var contentStream = await responseMessage.Content.ReadAsStreamAsync();

                try
                {
                    const int bufferSize = 8192;
                    var buffer = new byte[bufferSize];
                    var totalDownloadSize = 0L;
                    var chunkSize = 0;

                    // Reads in 8192-byte chunks until the stream ends and reports the running
                    // total: a 20000-byte file reports 8192, 16384 and 20000.
                    while ((chunkSize = await contentStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                    {
                        await memoryStream.WriteAsync(buffer, 0, chunkSize, cancellationToken);
                        totalDownloadSize += chunkSize;

                        progress?.Report(new DownloadProgressInfo(displayFileName, downloadSize, totalDownloadSize));
                    }
                    buffer = null;
                }
                finally
                {
                    if (contentStream != null)
                        contentStream.Dispose();
                    contentStream = null;
                }
                // Rewound so the caller can read from the start; the caller owns the returned
                // stream and must dispose it.
                memoryStream.Position = 0;

                return memoryStream;
            }
            catch (OperationCanceledException)
            {
                WriteLog("Download cancelled: " + displayFileName);
                throw;
            }
            catch (Exception ex)
            {
                WriteLog(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Get Remote File Size In Bytes (Async)
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public async Task<RemoteFileInfo> GetRemoteFileInfoAsync(string url, CancellationToken cancellationToken = default)
        {
            // A GET with headers-only completion, rather than HEAD; disposing the response before
            // returning releases the connection without reading the body.
            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            using (var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
            {
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                long? fileSize = response.Content.Headers.ContentLength;
                string mediaType = response.Content.Headers.ContentType?.MediaType;

                // Определяем имя файла из последнего сегмента URI
                string fileName = null;
                

                // The name comes from the last path segment of the URL: "/files/pack.zip" gives
                // "pack.zip", and a URL ending in "/" gives an empty name.
                if (string.IsNullOrEmpty(fileName))
                    fileName = Path.GetFileName(new Uri(url).AbsolutePath);

                // Определяем расширение на основании типа содержимого
                string extension = null;
                // Known archive media types win over the URL. Otherwise the URL name decides, so
                // application/octet-stream with "/a/b.zip" gives ".zip", and a name without a dot
                // gives "".
                switch (mediaType)
                {
                    case "application/zip":
                        extension = ".zip";
                        break;
                    case "application/x-rar-compressed":
                        extension = ".rar";
                        break;
                    default:
                        extension = Path.GetExtension(fileName);
                        break;
                }

                return new RemoteFileInfo(fileSize, fileName, extension, mediaType);
            }
        }

        /// <summary>
        /// Сохранить поток данных в файл
        /// </summary>
        /// <param name="dataStream">поток</param>
        /// <param name="path">путь для сохранения</param>
        /// <param name="cancellationToken">токен отмены</param>
        /// <returns></returns>
        private async Task SaveStreamToFileAsync(MemoryStream dataStream, string path, CancellationToken cancellationToken = default)
        {
            try
            {
                // Creating the parent first also lets SetDirectoryFullAccess find the directory it
                // needs.
                FileInfo fileInfo = new FileInfo(path);
                fileInfo.Directory?.Create();

                // установление прав на файл
                SetDirectoryFullAccess(path);
                // ToArray copies the whole buffer regardless of the stream position, and the bytes
                // are written in a single asynchronous call.
                var bytes = dataStream.ToArray();
                using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                {
                    await fileStream.WriteAsync(bytes, 0, bytes.Length, cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
                WriteLog("Download cancelled: " + path);
                throw;
            }
            catch (Exception ex)
            {
                WriteLog(ex.ToString());
                throw;
            }
        }


        /// <summary>
        /// Установить права на папку для текущего пользователя
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool SetDirectoryFullAccess(string path)
        {
            try
            {
                // Directory Security (permissions) requires a folder...
                // So use the parent folder when dealing with files...
                string directoryPath = Path.GetDirectoryName(path);

                // The directory is normally created by the caller just before this call, so this
                // branch only logs when that did not happen.
                if (!Directory.Exists(directoryPath))
                {
                    WriteLog("Directory " + directoryPath + " does not exist, so permissions cannot be set.");
                    return false;
                }

                var dirInfo = new DirectoryInfo(directoryPath);
                DirectorySecurity dirSecurity = dirInfo.GetAccessControl();
                // Grants the current Windows user full control on the directory. The container and
                // object inheritance flags with NoPropagateInherit carry the rule to its direct
                // files and subfolders only, not deeper levels.
                dirSecurity.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                dirInfo.SetAccessControl(dirSecurity);
                // Clears the read-only attribute on the directory itself; attributes of the files
                // inside are unchanged.
                dirInfo.Attributes &= ~FileAttributes.ReadOnly;

                WriteLog("Current user FullControl Permissions were set for directory " + directoryPath);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure here, such as lacking rights to change the ACL, is logged as its
                // message only and reported as false.
                WriteLog(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Проверить файл на существование
        /// </summary>
        /// <param name="spec_ver_path">путь к файлу</param>
        /// <returns></returns>
        private bool CheckSpecialFileExists(DownloadAppType type_app, out string spec_ver_path)
        {
            spec_ver_path = string.Empty;
            // Both paths use the same configured executable name; only the folder differs between
            // the two builds.
            string AlphacToscalpExe = Path.Combine(AlphaCS_Exe_Directory, Properties.Settings.Default.CScalp_ExeName);
            string BetacToscalpExe = Path.Combine(BetaCS_Exe_Directory, Properties.Settings.Default.CScalp_ExeName);

            var path = String.Empty;
            switch (type_app)
            {
                case DownloadAppType.BetaCS:
                    path = BetacToscalpExe;
                    break;

                case DownloadAppType.AlphaCS:
                    path = AlphacToscalpExe;
                    break;
            }

            // Any other type value leaves path empty, File.Exists returns false, and spec_ver_path
            // stays empty.
            if (File.Exists(path))
            {
                spec_ver_path = path;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Изменить процент загрузки
        /// </summary>
        /// <param name="progressInfo">информация о процентах</param>
        private void ReportProgress(DownloadProgressInfo progressInfo)
        {
            // Called by ProgressReporter, so it runs on the thread captured at construction and
            // serves both byte progress and percentage-with-message reports.
            OnDownloadProgressInternal?.Invoke(progressInfo);
        }
    }
}
