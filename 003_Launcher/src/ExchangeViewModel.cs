/*
 * Carries one exchange for display with the same fields as ExchangeEntity, each stored in a plain
 * backing field, but with Url typed as a Uri.
 */
using System;

namespace Launcher
{
    public class ExchangeViewModel
    {
        private int _id;
        private string _name;
        private Uri _url;
        private int _priority;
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

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Typed as Uri where ExchangeEntity uses a string, so any code copying between them has to
        /// convert the text into a Uri, which cannot succeed for text that is not a valid URI.
        /// </summary>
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
