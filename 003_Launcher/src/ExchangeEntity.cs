/*
 * Holds one exchange link as a mutable record, each property reading and writing its own backing
 * field with no checks. ExchangeContent fills it; Url stays a string here, while ExchangeViewModel
 * carries the same link as a Uri.
 */
namespace Launcher
{
    public class ExchangeEntity
    {
        private int _id;
        private string _url;
        private string _name;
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

        public string Url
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

        /// <summary>
        /// True for entries built from resources in ExchangeContent.CreateDefault, false for those
        /// built from web records.
        /// </summary>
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
