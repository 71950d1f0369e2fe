using System;

namespace Launcher.Models;

/// <summary>
/// Answer of api/terminalspecialversions: the lowest alpha/beta version still allowed.
/// </summary>
public class SpecialVersion
{
    public Version MinimalVersion { get; set; }
}
