/*
 * Turns metadata tokens into runtime type and field handles, looked up in the first module of this
 * class's own assembly through a module handle cached by the static constructor.
 */
using System;
using System.Reflection;


namespace AlraRio
{
    internal class MetadataTokenResolver 
    {
        static MetadataTokenResolver()
        {
            // The static constructor runs before either lookup method, so both resolve tokens
            // against this one module.
            moduleHandle = typeof(MetadataTokenResolver).Assembly.GetModules()[0].ModuleHandle;
        }

        public MetadataTokenResolver()
        {
        }

        internal static System.ModuleHandle moduleHandle;

        internal static System.RuntimeTypeHandle GetTypeHandle(int token)
        {
            return moduleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
        }

        internal static System.RuntimeFieldHandle GetFieldHandle(int token)
        {
            // The token has to name a field in that same module.
            return moduleHandle.GetRuntimeFieldHandleFromMetadataToken(token);
        }
    }
}
