using System;

namespace Evtalix.Framework.Core
{
    /// <summary>
    /// The licence a product runs under. A copy without a licence is Limited: not licensed and
    /// read-only, like a Free copy (an expired one).
    /// </summary>
    public class ExtraLicense
    {
        public string LicenseKey { get; set; }

        public string ProductCode { get; set; }

        public LicenseType LicenseType { get; set; }

        public DateTime ExpiredDate { get; set; }

        public string Company { get; set; }

        public int Quantity { get; set; }

        public bool IsBeta { get; set; }

        public bool IsTrial => LicenseType == LicenseType.Trial;

        public bool IsFree => LicenseType == LicenseType.Free;

        public bool IsNotLicensedVersion => LicenseType == LicenseType.Limited;

        public bool IsReadOnly => IsFree || IsNotLicensedVersion;
    }
}
