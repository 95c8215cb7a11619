/*
 * WebBrowserService and LicenseService look each value up in IProductInfo.Links and pass the entry
 * to new Uri, so the entry must be an absolute address.
 */
namespace Evtalix.Framework.Core
{
    /// <summary>
    /// Keys of IProductInfo.Links: the web addresses a product opens.
    /// </summary>
    public enum ProductLinks
    {
        CompanyLink,
        ProductOrderLink,
        ProductHelpLink,
        ProductCheckUpdateLink,
        ProductHowToConnectHelpLink,
        ProductGettingStartedink,
        KnowledgebaseLink,
        KnowledgeBase,
        DescriptionDetailsLink,
        CustomFieldsLink,
        CreateNewAccount,
        CreateAccount,
        /// <summary>
        /// GetClientPortalWebUrl returns the address stored under ClientPortal.
        /// </summary>
        ClientPortal,
        FreeTrial,
        Faq,
        HelpCenter,
        BuyNow,
        BuyLicenseOnline,
        Order,
        TechSupport,
        CopyrightLineLicensing,
        RichText
    }
}
