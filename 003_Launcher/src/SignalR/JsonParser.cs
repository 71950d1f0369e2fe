/*
 * Six static parsers share one path: Newtonsoft deserializes the JSON text into a list of a web
 * model type, a new content object maps that list with CreateFromWeb, and the method returns the
 * list property the content object exposes. Nothing is kept between calls, because each call
 * builds its own content object, so the methods can be called in any order and from separate
 * callers. No method catches anything, so malformed JSON, or JSON whose shape does not fit the
 * model type, reaches the caller as a JsonConvert exception.
 */
using System.Collections.Generic;
using Launcher.Entity;
using Launcher.Models;
using Newtonsoft.Json;

namespace Launcher.SignalR
{
    /// <summary>
    /// Turns a pushed JSON list in the content server's shape into the entities the window shows,
    /// through the same CreateFromWeb mapping the content loaders use.
    /// </summary>
    public static class JsonParser
    {
        public static List<CourseBlockEntity> ParseCourses(string json)
        {
            CourseContent content = new CourseContent();
            // The text is read as a List, so its top level must be a JSON array. A single JSON
            // object makes JsonConvert throw a serialization error instead of returning a one-item
            // list.
            content.CreateFromWeb(JsonConvert.DeserializeObject<List<ContentButton>>(json));
            return content.Blocks;
        }

        public static List<BannerEntity> ParseBanners(string json)
        {
            BannerContent content = new BannerContent();
            content.CreateFromWeb(JsonConvert.DeserializeObject<List<Banner>>(json));
            return content.Banner;
        }

        public static List<FooterButtonEntity> ParseFooterButtons(string json)
        {
            FooterContent content = new FooterContent();
            content.CreateFromWeb(JsonConvert.DeserializeObject<List<FooterButton>>(json));
            return content.FooterButtons;
        }

        public static List<ExchangeEntity> ParseFooterExchanges(string json)
        {
            ExchangeContent content = new ExchangeContent();
            content.CreateFromWeb(JsonConvert.DeserializeObject<List<Exchange>>(json));
            return content.Exchanges;
        }

        public static List<RealTimeSignalEntity> ParseSignals(string json)
        {
            RealTimeSignalsContent content = new RealTimeSignalsContent();
            content.CreateFromWeb(JsonConvert.DeserializeObject<List<RealTimeSignal>>(json));
            return content.Signals;
        }

        public static List<BookEntity> ParseBooks(string json)
        {
            BooksContent content = new BooksContent();
            content.CreateFromWeb(JsonConvert.DeserializeObject<List<Book>>(json));
            return content.Books;
        }
    }
}
