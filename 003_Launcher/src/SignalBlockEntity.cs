/*
 * Plain data for one signals-tab block, filled by SignalsContent either from resource strings or
 * from web content buttons.
 */
namespace Launcher
{
    public class SignalBlockEntity
    {
        public int Id { get; set; }
        public int Priority { get; set; }
        public string Header { get; set; }
        public string Body { get; set; }
        public string ButtonText { get; set; }
        public string Url { get; set; }
        public bool DefaultContent { get; set; }
    }
}
