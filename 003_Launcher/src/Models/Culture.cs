/*
 * Maps an integer id to a launcher code, a code and a name.
 */
namespace Launcher.Models;

public class Culture
{
    public int id { get; set; }
    public string launcher_code { get; set; }
    public string code { get; set; }
    public string name { get; set; }
}
