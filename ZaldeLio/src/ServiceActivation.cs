using System;
using System.IO;
using System.Reflection;

namespace ZaldeLio
{
    /// <summary>
    /// Where COM has no class for the service's CLSID (no COM activation on this system), the
    /// environment variable ZALDELIO_SERVICE_TYPE may name, assembly-qualified, an in-process class
    /// that stands in for the service. Unset, activation fails as it does without the service.
    /// </summary>
    internal static class ServiceActivation
    {
        internal const string EnvironmentVariableName = "ZALDELIO_SERVICE_TYPE";

        /// <summary>
        /// The named type, or null. Its assembly is loaded by name, or else from the program's folder.
        /// </summary>
        internal static Type FallbackType()
        {
            string strTypeName = Environment.GetEnvironmentVariable(EnvironmentVariableName);
            if (string.IsNullOrEmpty(strTypeName))
            {
                return null;
            }
            Type type = Type.GetType(strTypeName, LoadAssembly, null, false);
            Logger.Log(string.Format("ServiceActivation: no COM class, {0}={1} -> {2}", EnvironmentVariableName, strTypeName, type != null ? "found" : "NOT FOUND"));
            return type;
        }

        static Assembly LoadAssembly(AssemblyName assemblyName)
        {
            try
            {
                return Assembly.Load(assemblyName);
            }
            catch (Exception)
            {
                string strPath = Path.Combine(AppContext.BaseDirectory, assemblyName.Name + ".dll");
                return File.Exists(strPath) ? Assembly.LoadFrom(strPath) : null;
            }
        }
    }
}
