/// <summary>
/// Declares a static initialized flag and an Initialize method whose body is empty.
/// </summary>
internal class Module
{
    private static bool initialized;

    internal static void Initialize()
    {
    }
}
