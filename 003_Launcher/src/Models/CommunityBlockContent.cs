namespace Launcher.Models;

/// <summary>
/// One link button of a community block.
/// </summary>
public class CommunityBlockContent
{
    public int id { get; set; }
    public int priority { get; set; }
    public string header { get; set; }
    public string content { get; set; }
    public string button { get; set; }
    public string url { get; set; }
    public string tooltip { get; set; }
    public string culture { get; set; }
    public bool access { get; set; }
}
