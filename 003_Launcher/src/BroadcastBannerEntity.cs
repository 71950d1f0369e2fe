namespace Launcher
{
    /// <summary>
    /// Класс описывает широковещательные растслышки для баннера содержимового Desctop
    /// </summary>
    public class BroadcastBannerEntity
    {
        /// <summary>
        /// All fields are kept as raw strings. Links here are not parsed into Uri the way
        /// BannerViewModel holds them.
        /// </summary>
        public string VideoId { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// Language code the broadcast is meant for.
        /// </summary>
        public string Culture { get; set; }
        public string Image { get; set; }
        public string AlternativeImage { get; set; }
    }
}
