/*
 * Display counterpart of SignalBlockEntity with the same fields, except that Url is held as a Uri
 * instead of text.
 */
using System;

namespace Launcher
{
    public class SignalBlockViewModel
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
