using System.Collections.Generic;

namespace Launcher.Models;

/// <summary>
/// Community block as api/CommunityBlock sends it, with its link buttons in contents.
/// </summary>
public class CommunityBlock
{
    public int id { get; set; }
    public int priority { get; set; }
    public string category { get; set; }
    public string image { get; set; }
    public string culture { get; set; }
    public bool access { get; set; }
    public List<CommunityBlockContent> contents { get; set; }
}
