/*
 * Holds a remote file's size, name, extension and MIME type, all fixed by the constructor and
 * exposed through read-only properties.
 */
namespace Launcher.AlphaBetaController
{
    public class RemoteFileInfo
    {
        /// <summary>
        /// Nullable, so a file can be described without a known size.
        /// </summary>
        private readonly long? size;

        private readonly string fileName;

        private readonly string extension;

        private readonly string mimeType;

        public long? Size => this.size;

        public string FileName => this.fileName;

        public string Extension => this.extension;

        public string MimeType => this.mimeType;

        public RemoteFileInfo(long? size, string fileName, string extension, string mimeType)
        {
            this.size = size;
            this.fileName = fileName;
            this.extension = extension;
            this.mimeType = mimeType;
        }
    }
}
