// Stand-in for the Caliburn.Micro DevExpress bridge: DXConventions.Install, which teaches actions the events of DevExpress elements.
namespace Caliburn.Micro.DevExpress
{
    public static class DXConventions
    {
        private static bool _installed;

        /// <summary>
        /// Makes ItemClick the default event of DevExpress bar items, so an action attached to one
        /// without [Event ...] runs when the item is clicked. Installing twice adds nothing.
        /// </summary>
        public static void Install()
        {
            if (_installed) return;
            _installed = true;
            ActionSupport.EventConventions.Add(element =>
            {
                for (var type = element.GetType(); type != null; type = type.BaseType)
                    if (type.FullName == "DevExpress.Xpf.Bars.BarItem")
                        return "ItemClick";
                return null;
            });
        }
    }
}
