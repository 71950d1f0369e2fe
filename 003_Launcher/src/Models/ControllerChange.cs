/*
 * Records a name together with a long integer timestamp.
 */
namespace Launcher.Models;

public class ControllerChange
{
    public string Name { get; set; }
    public long Timestamp { get; set; }
}
