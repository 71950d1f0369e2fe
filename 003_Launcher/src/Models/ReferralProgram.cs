/*
 * Holds a referral program entry: text, image with alt text, url, culture, priority and an access
 * flag.
 */
using System.ComponentModel.DataAnnotations;
using Launcher.Models;

namespace Launcher.Models;

public class ReferralProgram
{
    /// <summary>
    /// Marks id as the entity key.
    /// </summary>
    [Key]
    public int id { get; set; }

    /// <summary>
    /// Validation limits culture to 50 characters.
    /// </summary>
    [StringLength(50)]
    public string culture { get; set; }

    public string text { get; set; }
    public string image { get; set; }
    public string image_alt { get; set; }
    public string url { get; set; }

    public int priority { get; set; }
    public bool access { get; set; }
}
