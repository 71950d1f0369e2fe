/*
 * Plain data holder for one book entry: numeric id, link and cover URIs, header, description and
 * default-content flag.
 */
using System;

namespace Launcher
{
    public class BookViewModel
    {
        public int Id { get; set; }

        public Uri NavigateUrl { get; set; }

        public Uri CoverUriSource { get; set; }

        public string Header { get; set; }

        public string Description { get; set; }

        public bool DefaultContent { get; set; }
    }
}
