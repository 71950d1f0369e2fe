namespace Launcher.Models;

/// <summary>
/// Static banner as api/v2/banners sends it; image_alternative is the second theme's picture.
/// </summary>
public class Banner
{
    public int id { get; set; }
    public string url { get; set; }
    public string image { get; set; }
    public string image_alternative { get; set; }
    public string culture { get; set; }
    public bool access { get; set; }
}
