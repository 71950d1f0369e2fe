/*
 * Stores one signal with url, culture, symbol, side and creation time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Launcher.Models;

namespace Launcher.Models;

public class RealTimeSignal
{
    /// <summary>
    /// Marks id as the entity key.
    /// </summary>
    [Key]
    public int id { get; set; }
    public string url { get; set; }
    /// <summary>
    /// Validation limits culture to 50 characters.
    /// </summary>
    [StringLength(50)]
    public string culture { get; set; }
    public string symbol { get; set; }
    public string side { get; set; }
    public DateTime created { get; set; }
}
