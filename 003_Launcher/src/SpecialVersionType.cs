/*
 * Kinds of special build: Alpha or Beta.
 */
namespace Launcher
{
    public enum SpecialVersionType
    {
        Alpha,
        Beta
    }
}
