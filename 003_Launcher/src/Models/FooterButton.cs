/*
 * Footer button record: optional title, url and two image strings, plus culture, priority and an
 * access flag.
 */
using System.ComponentModel.DataAnnotations;
using Launcher.Models;

namespace Launcher.Models;

public class FooterButton
{
    public int id { get; set; }
    public string? title { get; set; }
    public string? url { get; set; }
    public string? image { get; set; }
    public string? image_alternative { get; set; }

    /// <summary>
    /// Culture is capped at 50 characters and, unlike the other strings here, is non-nullable.
    /// </summary>
    [StringLength(50)]
    public string culture { get; set; }

    public int priority { get; set; }
    public bool access { get; set; }
}
