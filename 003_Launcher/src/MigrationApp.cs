/*
 * Names the app a migration concerns: CScalp or BeldaRex.
 */
namespace Launcher
{
    public enum MigrationApp
    {
        CScalp,
        BeldaRex
    }
}
