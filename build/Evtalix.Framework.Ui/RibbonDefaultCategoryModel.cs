namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// The default category of a ribbon; RibbonCategoryTemplateSelector gives it its own template.
    /// </summary>
    public class RibbonDefaultCategoryModel
    {
    }
}
