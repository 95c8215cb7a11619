/*
 * Ribbon menu panel view model. It holds a fixed collection of gallery groups and lets a subclass
 * fill it during initialization.
 */
namespace Evtalix.Framework.Ui
{
    #region using directives

    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using Caliburn.Micro;

    #endregion

    public class RibbonMenuPanelViewModel : ViewModelBase
    {
        #region Fields

        private ObservableCollection<GalleryModel> groupItems;

        #endregion

        #region Constructors and Destructors

        public RibbonMenuPanelViewModel()
        {
            // Created once. The setter is private, so subclasses fill this collection rather than
            // replacing it.
            this.GroupItems = new BindableCollection<GalleryModel>();
        }

        #endregion

        #region Public Properties

        public ObservableCollection<GalleryModel> GroupItems
        {
            get
            {
                return this.groupItems;
            }

            private set
            {
                if (this.groupItems == value)
                {
                    return;
                }

                this.groupItems = value;
                this.NotifyOfPropertyChange("GroupItems");
            }
        }

        #endregion


        /// <summary>
        /// The default does nothing, which leaves GroupItems empty. Overrides add GalleryModel
        /// groups to the collection they are given.
        /// </summary>
        protected virtual void GenerateMenu(ICollection<GalleryModel> items)
        {
        }

        protected override void OnInitialize()
        {
            // The menu is built before base initialization runs, so the groups already exist when
            // base.OnInitialize executes.
            this.GenerateMenu(this.GroupItems);
            base.OnInitialize();
        }
    }
}
