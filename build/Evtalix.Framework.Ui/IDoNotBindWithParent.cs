namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// Marks a child screen that RefreshData of its parent leaves out: it binds its data itself.
    /// </summary>
    public interface IDoNotBindWithParent
    {
    }
}
