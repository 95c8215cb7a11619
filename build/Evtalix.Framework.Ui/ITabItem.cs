namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// A screen shown as a tab of another screen.
    /// </summary>
    public interface ITabItem : IViewModelBase
    {
    }
}
