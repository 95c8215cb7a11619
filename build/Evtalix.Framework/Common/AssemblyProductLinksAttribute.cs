/*
 * Carries a product's order, help, connection-help, getting-started, update-check and company link
 * strings, which product info copies from the entry assembly.
 */
namespace Evtalix.Framework.Common
{
  public class AssemblyProductLinksAttribute : System.Attribute
  {
    public string OrderLink { get; set; }

    public string HelpLink { get; set; }

    public string HowToConnectHelpLink { get; set; }

    public string GettingStartedink { get; set; }

    public string CheckUpdateLink { get; set; }

    public string CompanyLink { get; set; }
  }
}
