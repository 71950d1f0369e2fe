using System;

namespace Launcher.Models;

/// <summary>
/// Answer of api/terminalmigration; versions arrive as "x.y.z" strings.
/// </summary>
public class MigrationVersions
{
    public Version MinimalVersion { get; set; }
    public Version MaximalVersion { get; set; }
    public Version DotNetVersion { get; set; }
    public bool AvailableMigration { get; set; }
}
