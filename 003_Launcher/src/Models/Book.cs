namespace Launcher.Models;

/// <summary>
/// Book card as api/books sends it; image is the cover address.
/// </summary>
public class Book
{
    public int id { get; set; }
    public string url { get; set; }
    public string image { get; set; }
    public string name { get; set; }
    public string description { get; set; }
    public string culture { get; set; }
    public bool access { get; set; }
}
