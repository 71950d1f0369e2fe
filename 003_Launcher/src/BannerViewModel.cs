namespace Launcher
{
    /// <summary>
    /// класс-модель, который описывает панель баннеров.
    /// </summary>
    public class BannerViewModel
    {
        /// <summary>
        /// Identifier kept as a string, unlike BannerId below, which is an int.
        /// </summary>
        public string Id { get; set; }
        public System.Uri Url { get; set; }
        public System.Uri UriSource { get; set; }
        public int BannerId { get; set; }
        /// <summary>
        /// True marks a banner that belongs to the built-in set rather than one fetched from the
        /// web.
        /// </summary>
        public bool DefaultContent { get; set; }
    }
}
