/*
 * Describes an exchange entry with url, name, culture, priority and an access flag.
 */
using System.ComponentModel.DataAnnotations;
using Launcher.Models;

namespace Launcher.Models;

public class Exchange
{
    public int id { get; set; }
    public string url { get; set; }
    public string name { get; set; }
    /// <summary>
    /// Validation rejects culture strings longer than 50 characters.
    /// </summary>
    [StringLength(50)]
    public string culture { get; set; }
    public int priority { get; set; }
    public bool access { get; set; }
}
