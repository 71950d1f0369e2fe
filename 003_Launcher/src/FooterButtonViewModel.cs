/*
 * Carries one footer button for display with Id, Priority and DefaultContent as in
 * FooterButtonEntity, plus a ToolTip string and two Uri fields, Url and UriSource, where the
 * entity keeps its link and images as strings.
 */
using System;

namespace Launcher
{
    public class FooterButtonViewModel
    {
        private int _id;
        private int _priority;
        private string _toolTip;
        private Uri _url;
        /// <summary>
        /// No field here parallels AlternativeImage, so only one image source can be carried per
        /// button.
        /// </summary>
        private Uri _uriSource;
        private bool _defaultContent;

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        public int Priority
        {
            get
            {
                return _priority;
            }
            set
            {
                _priority = value;
            }
        }
        public string ToolTip
        {
            get
            {
                return _toolTip;
            }
            set
            {
                _toolTip = value;
            }
        }

        public Uri Url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }

        public Uri UriSource
        {
            get
            {
                return _uriSource;
            }
            set
            {
                _uriSource = value;
            }
        }

        public bool DefaultContent
        {
            get
            {
                return _defaultContent;
            }
            set
            {
                _defaultContent = value;
            }
        }
    }
}
