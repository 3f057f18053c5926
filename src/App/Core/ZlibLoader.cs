using System.Runtime.CompilerServices;

namespace App.Core
{
    /// <summary>Loads the zlib library (DotNetZip's Ionic.Zlib) once, before the first use.</summary>
    public static class ZlibLoader
    {
        private static bool loaded;

        public static void EnsureLoaded()
        {
            if (loaded) return;
            RuntimeHelpers.RunClassConstructor(typeof(Ionic.Zlib.ZlibStream).TypeHandle);
            loaded = true;
        }
    }
}
