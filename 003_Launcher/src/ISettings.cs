/*
 * Contract for a settings object identified by a read-only name.
 */
namespace Launcher
{
    public interface ISettings
    {
        string Name { get; }
    }
}
