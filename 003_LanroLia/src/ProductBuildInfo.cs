namespace LanroLia
{
    internal class ProductBuildInfo
    {
        public const string AssemblyVersion = "1.22.333";
        public const string AssemblyCompany = "Northwind Labs";
        public const string AssemblyCopyright = "© Northwind Labs. All rights reserved.";
        /// <summary>
        /// The four-part file version places a zero third component, so 1.22.333 becomes
        /// 1.22.0.333.
        /// </summary>
        public const string AssemblyFileVersion = "1.22.0.333";
        public const string AssemblyInformationalVersion = "1.22.0.333";
        public const string AssemblyConfiguration = "Release";
    }
}
