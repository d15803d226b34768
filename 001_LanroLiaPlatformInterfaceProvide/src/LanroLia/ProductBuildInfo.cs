namespace LanroLia
{
    /// <summary>
    /// Provides product information constants generated from the build infrastructure.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("Product Info FileCreate", "1.0.0.0.0.0")]
#pragma warning disable 1591
    internal class ProductBuildInfo
    {
        public const string AssemblyVersion = "1.22.333";
        public const string AssemblyCompany = "Example Vendor Ltd";
        public const string AssemblyCopyright = "© Example Vendor Ltd. All rights reserved.";
        public const string AssemblyFileVersion = "1.22.0.333";
        public const string AssemblyInformationalVersion = "1.22.0.333";
        public const string AssemblyConfiguration = "Release";
    }
#pragma warning restore 1591
}
