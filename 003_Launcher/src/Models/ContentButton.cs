/*
 * Plain record of a content button: header, content and button texts, target url, culture, integer
 * priority and an access flag.
 */
namespace Launcher.Models
{
    public class ContentButton
    {
        public int id { get; set; }
        public string header { get; set; }
        public string content { get; set; }
        public string button { get; set; }
        public string url { get; set; }
        public string culture { get; set; }
        public int priority { get; set; }
        public bool access { get; set; }
    }
}
