// Stand-in for Sitecore CMS (Sitecore.Kernel): exceptions and reflection helpers.
using System;

namespace Sitecore.Exceptions
{
    [Serializable]
    public class AccessDeniedException : Exception
    {
        public AccessDeniedException()
            : base("Access denied.")
        {
        }
    }
}

namespace Sitecore.Reflection
{
    using System.Reflection;

    public static class ReflectionUtil
    {
        public static Assembly LoadAssembly(string name)
        {
            try
            {
                return Sitecore.Configuration.Factory.LoadAssembly(new AssemblyName(name));
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is BadImageFormatException)
            {
                return null;
            }
        }

        public static object CreateObject(Type type)
        {
            return Activator.CreateInstance(type);
        }
    }
}
