/*
 * Holds one book content entry: navigation url, cover source, header, description and a
 * default-content flag, all settable.
 */
using Launcher.Models;

namespace Launcher.Entity
{
    public class BookEntity
    {
        public int Id { get; set; }
        public string? NavigateUrl { get; set; }
        public string? CoverUriSource { get; set; }
        public string? Header { get; set; }
        public string? Description { get; set; }
        public bool DefaultContent { get; set; }
    }
}
