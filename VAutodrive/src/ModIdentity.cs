/*
 * Builds a fresh identity object on each read from the executing assembly. It holds the assembly
 * name, the major version, and a config path formed as the file repository path plus the assembly
 * name plus "Config.xml".
 */
using Assembly = System.Reflection.Assembly;


namespace VAutodrive
{
    internal class ModIdentity : Evrilin.GtaV.Common.IModIdentity
    {
        public string AssemblyName { get; set; } = null!;
        public string FullPath     { get; set; } = null!;
        public int    Version      { get; set; }
    }

    public static class ModIdentityProvider
    {
        public static Evrilin.GtaV.Common.IModIdentity Identity
        {
            get
            {
                return new ModIdentity
                       {
                           AssemblyName = Assembly.GetExecutingAssembly().GetName().Name!,
                           FullPath     = Evrilin.GtaV.Common.CommonFunctions.FileRepositoryPath + Assembly.GetExecutingAssembly().GetName().Name + "Config.xml",
                           Version      = Assembly.GetExecutingAssembly().GetName().Version!.Major
                       };
            }
        }
    }
}
