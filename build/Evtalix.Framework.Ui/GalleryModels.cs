/*
 * Bindable data for ribbon galleries. A GalleryModel holds a title and a collection of
 * GalleryItemModel entries. Each item carries text and a glyph, and has a DelegateCommand that
 * runs the action given to its constructor. Every property setter compares with the stored value
 * first and raises PropertyChanged only when the value really changes.
 */
namespace Evtalix.Framework.Ui
{
    #region using directives

    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    using Caliburn.Micro;
    using DevExpress.Xpf.Ribbon.Customization;

    #endregion

    public class GalleryModel : PropertyChangedBase
    {
        #region Fields

        private string title;

        private ObservableCollection<GalleryItemModel> items;

        #endregion
        
        #region Constructors and Destructors

        public GalleryModel()
        {
            // Items is created here and its setter is private, so the collection instance stays
            // fixed for the model's lifetime. Callers change its contents, not the reference.
            this.Items = new BindableCollection<GalleryItemModel>();
        }

        #endregion

        #region Public Properties

        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                // The comparison is ordinal and case-sensitive, so "Edit" and "edit" count as
                // different and raise a notification. Two nulls count as equal.
                if (string.Equals(this.title, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.title = value;
                this.NotifyOfPropertyChange("Title");
            }
        }

        public ObservableCollection<GalleryItemModel> Items
        {
            get
            {
                return this.items;
            }

            private set
            {
                // Reference comparison: a new collection with the same contents still counts as a
                // change.
                if (this.items == value)
                {
                    return;
                }

                this.items = value;
                this.NotifyOfPropertyChange("Items");
            }
        }

        #endregion

        #region Public Methods and Operators

        public void AddItems(params GalleryItemModel[] items)
        {
            // Appends the items in the order given. Calling it with no arguments passes an empty
            // array and adds nothing.
            this.Items.AddRange(items);
        }

        #endregion


    }

    public class GalleryItemModel : PropertyChangedBase
    {
        #region Fields

        private string title;

        private string description;

        private DelegateCommand command;

        private string glyph;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// The command ignores its parameter and only calls executeMethod. If executeMethod is
        /// null, the NullReferenceException appears only when the command runs, not here.
        /// </summary>
        public GalleryItemModel(Action executeMethod)
        {
            Command = new DelegateCommand();
            // Only the command created here is subscribed. If another command is assigned later
            // through the public setter, executeMethod is no longer wired to it.
            this.Command.Subscribe(o =>
            {
                      executeMethod.Invoke();
            });
        }

        #endregion

        #region Public Properties

        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                if (string.Equals(this.title, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.title = value;
                this.NotifyOfPropertyChange("Title");
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                if (string.Equals(this.description, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.description = value;
                this.NotifyOfPropertyChange("Description");
            }
        }

        public DelegateCommand Command
        {
            get
            {
                return this.command;
            }

            set
            {
                // Reference comparison, so assigning the same command instance again raises no
                // notification.
                if (this.command == value)
                {
                    return;
                }

                this.command = value;
                this.NotifyOfPropertyChange("Command");
            }
        }

        public string Glyph
        {
            get
            {
                return this.glyph;
            }

            set
            {
                if (string.Equals(this.glyph, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.glyph = value;
                this.NotifyOfPropertyChange("Glyph");
            }
        }
      #endregion
    }
}
