/*
 * Carries the same course block fields as CourseBlockEntity, but with Url typed as a Uri instead
 * of a string.
 */
using System;

namespace Launcher
{
    public class CourseBlockViewModel
    {
        public int Id { get; set; }

        public int Priority { get; set; }
        public string Header { get; set; }

        public string Body { get; set; }

        public string ButtonText { get; set; }

        public Uri Url { get; set; }

        public bool DefaultContent { get; set; }
    }
}
