namespace Launcher.Models;

/// <summary>
/// Live broadcast banner as api/youtubebroadcast and the BroadcastStarted push send it.
/// </summary>
public class BroadcastBanner
{
    public string videoId { get; set; }
    public string url { get; set; }
    public string image { get; set; }
    public string image_alternative { get; set; }
    public string culture { get; set; }
}
