/*
 * Where a log message sits relative to the others: at the root, as the next sibling, or as the
 * first child.
 */
namespace Launcher.Service.Log
{
    public enum LogMessageSubordinate
    {
        Root,
        NextSibling,
        FirstChild
    }
}
