using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;

namespace Program.Tests.Launcher
{
    /// <summary>
    /// Test-only: Launcher.dll carries [ThemeInfo], a WPF attribute. WPF is absent on Linux, so reading the
    /// assembly's attributes (as ResourceManager does for Properties.Resources) fails to load PresentationFramework.
    /// This hands the runtime a tiny in-memory PresentationFramework holding only that attribute and its enum.
    /// </summary>
    internal static class WpfAttributeShim
    {
        private static readonly Lazy<Assembly> s_Shim = new Lazy<Assembly>(Build);

        [ModuleInitializer]
        internal static void Register()
        {
            AssemblyLoadContext.Default.Resolving += (context, name) => name.Name == "PresentationFramework" ? s_Shim.Value : null;
        }

        private static Assembly Build()
        {
            var assembly = new PersistedAssemblyBuilder(new AssemblyName("PresentationFramework"), typeof(object).Assembly);
            var module = assembly.DefineDynamicModule("PresentationFramework");
            var location = module.DefineEnum("System.Windows.ResourceDictionaryLocation", TypeAttributes.Public, typeof(int));
            location.DefineLiteral("None", 0);
            location.DefineLiteral("SourceAssembly", 1);
            location.DefineLiteral("ExternalAssembly", 2);
            var locationType = location.CreateType();
            var attribute = module.DefineType("System.Windows.ThemeInfoAttribute", TypeAttributes.Public | TypeAttributes.Sealed, typeof(Attribute));
            var il = attribute.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { locationType, locationType }).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(Attribute).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes));
            il.Emit(OpCodes.Ret);
            attribute.CreateType();
            var image = new MemoryStream();
            assembly.Save(image);
            image.Position = 0;
            return AssemblyLoadContext.Default.LoadFromStream(image);
        }
    }
}
