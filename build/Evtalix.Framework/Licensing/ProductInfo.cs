namespace Evtalix.Framework.Licensing
{
  using Evtalix.Framework.Core;

  /// <summary>
  /// Abstract product information required for connector.
  /// Each connector should implement one ProductInfo instance and access it via <see cref="Current"/>
  /// </summary>
  public abstract class ProductInfo : IProductInfo
  {
    /// <summary>
    /// Holds the most recently constructed instance; there is no lock, so when several instances
    /// are built the last assignment wins.
    /// </summary>
    private static ProductInfo _current;

    public static ProductInfo Current
    {
      get => _current;
      // Besides the base constructor, which always assigns it, only derived types or this assembly
      // can set it.
      protected internal set => _current = value;
    }

    /// <summary>
    /// Default for subclasses that do not override it; the three subclasses below return "BV", "R"
    /// and "T".
    /// </summary>
    public virtual string PrefixKeyIDIntoSubject { get; } = "BV";

    /// <summary>
    /// Default prefix for notification email
    /// </summary>
    public virtual string DefaultPrefix { get; } = $"BV ";

    /// <summary>
    /// Default notification template regex
    /// </summary>
    public virtual string EmailNotificationSubjectRegex { get; } = @"^\w+\s\w+\s"".*""\s\(ID:.(?'id'\d+)\)\s";

    /// <summary>
    /// Unlike the members around them, these two names are not virtual, so every product uses the
    /// same start and end field names.
    /// </summary>
    public string StartTimeCustomFieldName { get; } = "Start Time";

    public string EndTimeCustomFieldName { get; } = "End Time";

    /// <summary>
    /// Creates base product info</summary>
    public ProductInfo()
    {
      this.Version = EvtalixApplication.GetVersion().ToString();
      this.ReleaseDate = EvtalixApplication.GetReleaseDate();
      // Created empty so that the attribute constructor and subclasses can assign entries by key;
      // indexer assignment replaces an existing key instead of throwing.
      this.Links = new System.Collections.Generic.Dictionary<ProductLinks, string>();
      // Stores a delegate rather than a value, so the fingerprint is computed each time the func
      // is invoked, not at construction.
      this.FingerPrintFunc = new System.Func<string>(FingerPrint.Value);
      // Assigned before any derived constructor body runs, so Current already points at this
      // object while it is still being initialised, and it stays set even if a later step throws.
      ProductInfo.Current = this;
    }

    private static NLog.Logger __logger;

    /// <summary>
    /// Returns null only while no logger exists and Current is null; once the base constructor has
    /// run, Current is set, so the logger is created on first use and reused after that.
    /// </summary>
    private static NLog.Logger _loggerOrNull =>
      (__logger != null || ProductInfo.Current == null) ? __logger : (__logger = NLog.LogManager.GetLogger("ProductInfo"));

    /// <summary>
    /// Create with initialization of properties from attribuites of entry assembly:
    /// AssemblyCompany
    /// AssemblyProduct
    /// AssemblyCopyright
    /// AssemblyDescription
    /// AssemblyProductLinks: an attribute added by us
    /// </summary>
    public ProductInfo(bool fillFromAttributes): this()
    {
      // With false, only the defaults from the parameterless constructor apply, and Company,
      // ProductName and the other attribute-backed properties stay null.
      if (!fillFromAttributes)
        return;

      var entryAssembly = Evtalix.Framework.EvtalixApplication.GetEntryAssembly();
      // Throws after the chained constructor has already assigned Current.
      if (entryAssembly == null)
        throw new System.InvalidProgramException("EvtalixApplication.GetEntryAssembly() is null");
      {
        // Each block reads the attribute declared on the entry assembly itself (inherit false) and
        // leaves the property null when the attribute is absent.
        System.Reflection.AssemblyCompanyAttribute attribute = System.Attribute.GetCustomAttribute(entryAssembly, typeof(System.Reflection.AssemblyCompanyAttribute), false) as System.Reflection.AssemblyCompanyAttribute;
        if (attribute != null)
          this.Company = attribute.Company;
      }
      {
        System.Reflection.AssemblyProductAttribute attribute = System.Attribute.GetCustomAttribute(entryAssembly, typeof(System.Reflection.AssemblyProductAttribute), false) as System.Reflection.AssemblyProductAttribute;
        if (attribute != null)
          this.ProductName = attribute.Product;
      }
      {
        System.Reflection.AssemblyCopyrightAttribute attribute = System.Attribute.GetCustomAttribute(entryAssembly, typeof(System.Reflection.AssemblyCopyrightAttribute), false) as System.Reflection.AssemblyCopyrightAttribute;
        if (attribute != null)
          this.Copyright = attribute.Copyright;
      }
      {
        System.Reflection.AssemblyDescriptionAttribute attribute = System.Attribute.GetCustomAttribute(entryAssembly, typeof(System.Reflection.AssemblyDescriptionAttribute), false) as System.Reflection.AssemblyDescriptionAttribute;
        if (attribute != null)
          this.Description = attribute.Description;
      }
      // Links are filled from this attribute only; without it no link keys exist unless a subclass
      // adds them, and the problem is logged rather than thrown.
      Common.AssemblyProductLinksAttribute customAttribute = System.Attribute.GetCustomAttribute(entryAssembly, typeof(Common.AssemblyProductLinksAttribute), false) as Common.AssemblyProductLinksAttribute;
      if (customAttribute != null)
      {
        this.Links[ProductLinks.CompanyLink] = customAttribute.CompanyLink;
        this.Links[ProductLinks.ProductOrderLink] = customAttribute.OrderLink;
        this.Links[ProductLinks.ProductHelpLink] = customAttribute.HelpLink;
        // String concatenation treats a null link as empty, so a missing CheckUpdateLink still
        // yields a value that starts with "?version=".
        this.Links[ProductLinks.ProductCheckUpdateLink] = customAttribute.CheckUpdateLink + "?version=" + this.Version;
        this.Links[ProductLinks.ProductHowToConnectHelpLink] = customAttribute.HowToConnectHelpLink;
        this.Links[ProductLinks.ProductGettingStartedink] = customAttribute.GettingStartedink;
        // These entries come from fixed strings rather than the attribute, but are still set only
        // when the attribute is present.
        this.Links[ProductLinks.KnowledgebaseLink] = "https://wiki.vendor.example/wiki/label/WINKB/" + this.ServiceName + "+outlook";
        this.Links[ProductLinks.DescriptionDetailsLink] = "https://wiki.vendor.example/wiki/spaces/WINKB/pages/175243276";
        this.Links[ProductLinks.CustomFieldsLink] = "https://wiki.vendor.example/wiki/spaces/WINKB/pages/175374359";
        this.Links[ProductLinks.CreateNewAccount] = "https://www.vendor.example/redmine-outlook/create-a-new-account";
        this.Links[ProductLinks.ClientPortal] = "https://lic.vendor.example/public";
      }
      else
        _loggerOrNull?.Error("[AssemblyProductLinksAttribute] not found in assembly " + entryAssembly.ToString());
    }

    public string Version { get; set; }

    public System.DateTime ReleaseDate { get; set; }

    public string Company { get; set; }

    public string ProductName { get; set; }

    public string ServiceName { get; set; }

    public string Copyright { get; set; }

    public string Description { get; set; }

    public System.Collections.Generic.Dictionary<ProductLinks, string> Links { get; set; }

    public System.Func<string> FingerPrintFunc { get; set; }

    public string LicenseFilePath { get; set; }

    public LicenseProduct Product { get; set; }

    public string ViewNameSimple { get; set; }

    public string ViewNameDetailed { get; set; }

    public string StoreDisplayName { get; set; }

    /// <summary>
    /// Always returns the same string as StoreDisplayName and has no setter of its own.
    /// </summary>
    public string StoreFileName => this.StoreDisplayName;

    /// <summary>
    /// Default service url to help user understand where find service url.
    /// </summary>
    public virtual string DefaultServiceUrl
      => "https://yoururl/";

    /// <summary>
    /// Returns task display name (Task, Item, Project)
    /// </summary>
    public virtual string TaskDisplayName { get; set; }

    /// <summary>
    /// Outlook message classes and user property names of the items a product keeps in its store;
    /// an add-in's product info names them.
    /// </summary>
    public virtual string TaskMessageClass => null;
    public virtual string TaskCalendarEventMessageClass => null;
    public virtual string CustomerMessageClass => null;
    public virtual string UserMessageClass => null;
    public virtual string PostMessageClass => null;
    public virtual string CalendarEventMessageClass => null;
    public virtual string PropertyIDName => null;
    public virtual string PropertyTaskPriorityName => null;
    public virtual string PropertyTaskStatusName => null;
    public virtual string PropertyTaskStatusIdName => null;
    public virtual string PropertyTaskTypeName => null;
    public virtual string PropertyTaskTypeIdName => null;
    public virtual string PropertyNullableDueDateName => null;
    public virtual string CustomPane_LinkedTask_Name => null;
    public virtual string PropertyTaskVersion => null;
    public virtual string PropertyTaskBilled => null;
    public virtual string PropertyTaskAssignee => null;
    public virtual string PropertyMilestone => null;
    public virtual string PropertyTaskKey => null;

    /// <summary>
    /// These checks look only at Product, so their results depend entirely on the value Product was
    /// last given.
    /// </summary>
    public bool IsRedmine => Product == LicenseProduct.RedmineOutlookAddin || Product == LicenseProduct.RedmineQBConnector;


    /// <summary>
    /// EasyProject
    /// </summary>
    public bool IsEp => Product == LicenseProduct.OutlookAddin || Product == LicenseProduct.QBConnector;

    /// <summary>
    /// Jira
    /// </summary>
    public bool IsJira => Product == LicenseProduct.JiraAddin;

    /// <summary>
    /// YouTrack
    /// </summary>
    public bool IsYouTrack => Product == LicenseProduct.YouTrackOutlookAddin;

    /// <summary>
    /// Is outlook addin
    /// </summary>
    public bool IsAddin => Product == LicenseProduct.RedmineOutlookAddin || Product == LicenseProduct.OutlookAddin || Product == LicenseProduct.TimeTracker || Product == LicenseProduct.JiraAddin;

    /// <summary>
    /// Is Quick books connector
    /// </summary>
    public bool IsQb => Product == LicenseProduct.RedmineQBConnector || Product == LicenseProduct.QBConnector;

    /// <summary>
    /// License
    /// </summary>
    public ExtraLicense License { get; set; }
  }

  /// <summary>
  /// Calls the attribute-reading constructor first, so each Links assignment in its body replaces
  /// the attribute value for that key. Keys it does not set, such as the getting-started link, keep
  /// the attribute values.
  /// </summary>
  public class EpQbConnectorProductInfo : ProductInfo
  {
    /// <summary>
    /// A static, non-readonly field that is independent of ProductName, which the constructor sets
    /// to a different display string.
    /// </summary>
    public static string ProductNameConst = "EpQBConnector";

    public override string PrefixKeyIDIntoSubject => "BV";

    public EpQbConnectorProductInfo()
      : base(true)
    {
      LicenseFilePath = "EvtalixSoftware\\EpQBConnector\\license.lic";
      Product = LicenseProduct.QBConnector;
      StoreDisplayName = "Birdview";

      // Replaces the product name read from AssemblyProductAttribute.
      ProductName = "EasyProjects To QuickBooks Connector";
      Links[ProductLinks.ProductOrderLink] = "https://www.projects-connector.example/easyprojects-quickbooks#prices";
      Links[ProductLinks.ProductHelpLink] = "https://www.projects-connector.example/easyprojects-quickbooks";
      // Rebuilt with the same "?version=" suffix, because this assignment replaces the base value
      // entirely.
      Links[ProductLinks.ProductCheckUpdateLink] = "https://www.projects-connector.example/easyprojects-quickbooks/download?version=" + this.Version;
      Links[ProductLinks.ProductHowToConnectHelpLink] = "https://www.projects-connector.example/easyprojects-quickbooks/download";
      Links[ProductLinks.CompanyLink] = "https://www.vendor.example";
      Links[ProductLinks.KnowledgebaseLink] = "https://www.projects-connector.example/easyprojects-quickbooks/get-started";
    }

    public override string DefaultServiceUrl
      => "https://alias.go.easyprojects.net";

  }

  /// <summary>
  /// Same order as the connector above: the base attribute values are set first, then these
  /// assignments replace them key by key.
  /// </summary>
  public class RedmineQbConnectorProductInfo : ProductInfo
  {
    public static string ProductNameConst = "RedmineQBConnector";

    public override string PrefixKeyIDIntoSubject => "R";

    public RedmineQbConnectorProductInfo()
      : base(true)
    {
      LicenseFilePath = "EvtalixSoftware\\RedmineQBConnector\\license.lic";
      Product = LicenseProduct.RedmineQBConnector;
      StoreDisplayName = "Redmine";

      ProductName = "Redmine To QuickBooks Connector";
      Links[ProductLinks.ProductOrderLink] = "https://www.vendor.example/redmine-quickbooks#prices";
      Links[ProductLinks.ProductHelpLink] = "https://www.vendor.example/redmine-quickbooks";
      Links[ProductLinks.ProductCheckUpdateLink] = "https://www.vendor.example/redmine-quickbooks/download?version=" + this.Version;
      Links[ProductLinks.ProductHowToConnectHelpLink] = "https://www.vendor.example/redmine-quickbooks/download";
      Links[ProductLinks.CompanyLink] = "https://www.vendor.example";
      Links[ProductLinks.KnowledgebaseLink] = "https://www.vendor.example/redmine-quickbooks/get-started";
    }

    public override string DefaultServiceUrl
      => "https://YourRedmine/";

  }

  /// <summary>
  /// Sets no links and no product name, so it keeps whatever the entry assembly attributes
  /// supplied.
  /// </summary>
  public class TimeTrackerProductInfo : ProductInfo
  {
    public override string PrefixKeyIDIntoSubject => "T";

    public TimeTrackerProductInfo()
      : base(true)
    {
      LicenseFilePath = "EvtalixSoftware\\TimeTracker\\license.lic";
      Product = LicenseProduct.TimeTracker;
      StoreDisplayName = "TimeTracker";
    }
  }

  public class LicenseException : System.Exception, IDoNotReportABug
  {
    public LicenseException(string message) : base(message)
    {
    }

    /// <summary>
    /// Returns only the message, so logging or displaying the exception leaves out the type name
    /// and stack trace.
    /// </summary>
    public override string ToString() => base.Message;
  }
}
