/*
 * Holds one footer link button as a mutable record: a title, a link, an image and an optional
 * alternative image, plus Id, Priority and a DefaultContent flag. FooterContent fills it from
 * either resources or web data, and each property simply stores into its own backing field.
 */
namespace Launcher
{
    public class FooterButtonEntity
    {
        private int _id;
        private int _priority;
        private string _title;
        private string _url;
        private string _image;
        private string _alternativeImage;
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

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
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

        public string Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
            }
        }

        /// <summary>
        /// Set only by FooterContent.CreateFromWeb from image_alternative; default buttons leave it
        /// null.
        /// </summary>
        public string AlternativeImage
        {
            get
            {
                return _alternativeImage;
            }
            set
            {
                _alternativeImage = value;
            }
        }

        /// <summary>
        /// True only for the built-in resource buttons; web buttons keep the default false.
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
