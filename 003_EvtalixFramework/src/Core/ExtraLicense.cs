using System;

namespace Evtalix.Framework.Core
{
    /// <summary>
    /// The licence a product runs under (ProductInfo.License). Without a key the copy is not
    /// licensed, and an unlicensed or expired copy is read-only.
    /// </summary>
    public class ExtraLicense
    {
        public string LicenseKey { get; set; }

        public string ProductCode { get; set; }

        public LicenseType LicenseType { get; set; }

        public DateTime? ExpiredDate { get; set; }

        public bool IsTrial => LicenseType == LicenseType.Trial;

        public bool IsFree => LicenseType == LicenseType.Free;

        public bool IsNotLicensedVersion => string.IsNullOrEmpty(LicenseKey);

        public bool IsExpired => ExpiredDate.HasValue && ExpiredDate.Value < DateTime.Now;

        public bool IsReadOnly => IsNotLicensedVersion || IsExpired;
    }
}
