namespace Evrilin.GtaV.Common
{
    /// <summary>
    /// Read-only identity of a mod: its assembly name, full path and version.
    /// </summary>
    public interface IModIdentity
    {
        string AssemblyName { get; }
        string FullPath { get; }
        int Version { get; }
    }
}
