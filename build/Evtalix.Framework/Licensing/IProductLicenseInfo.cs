namespace Evtalix.Framework.Licensing
{
    /// <summary>
    /// Where a product keeps its licence file, and which product the licence is for.
    /// </summary>
    public interface IProductLicenseInfo
    {
        string LicenseFilePath { get; }

        LicenseProduct Product { get; }
    }
}
