using System.Resources;
using System.Reflection;

namespace LanroLia
{
    /// <summary>
    /// Version constants kept as compile-time strings; the file version and informational version
    /// carry a fourth component that AssemblyVersion omits.
    /// </summary>
    internal class ProductBuildInfo
    {
        public const string AssemblyVersion = "1.22.333";
        public const string AssemblyCompany = "Contoso Systems";
        public const string AssemblyCopyright = "© Contoso Systems. All rights reserved.";
        public const string AssemblyFileVersion = "1.22.0.333";
        public const string AssemblyInformationalVersion = "1.22.0.333";
        public const string AssemblyConfiguration = "Release";

    }
}
