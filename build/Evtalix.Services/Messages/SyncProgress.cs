/*
 * Base for progress messages that views can bind to. Each setter uses ReactiveUI to store the
 * value and raise a property change only when the value differs. Processed and Total also raise a
 * change for Subject, whose default text is derived from them, so a bound summary refreshes when
 * either count moves. Subclasses either replace that text with their own wording or make Subject a
 * stored value.
 */
using ReactiveUI;

namespace Evtalix.Services.Messages
{
    public abstract class SyncProgress : ReactiveObject
    {
        /// <summary>
        /// Backing fields are named underscore plus the property name, which the expression
        /// overload of RaiseAndSetIfChanged uses to find the field to write.
        /// </summary>
        int _Processed;
        public int Processed
        {
            get { return _Processed; }
            set {
                this.RaiseAndSetIfChanged(x => x.Processed, value);
                // Raised on every assignment, even an unchanged one, because Subject has no field
                // of its own to compare.
                this.RaisePropertyChanged(x => x.Subject);
            }
        }

        int _Total;
        public int Total
        {
            get { return _Total; }
            set {
                this.RaiseAndSetIfChanged(x => x.Total, value);
                this.RaisePropertyChanged(x => x.Subject);
            }
        }

        int _DeletedCount;
        public int DeletedCount
        {
            get { return _DeletedCount; }
            set { this.RaiseAndSetIfChanged(x => x.DeletedCount, value); }
        }

        int _InsertedCount;
        public int InsertedCount
        {
            get { return _InsertedCount; }
            set { this.RaiseAndSetIfChanged(x => x.InsertedCount, value); }
        }

        int _UpdatedCount;
        public int UpdatedCount
        {
            get { return _UpdatedCount; }
            set { this.RaiseAndSetIfChanged(x => x.UpdatedCount, value); }
        }

        int _ErrorsCount;
        public int ErrorsCount
        {
            get { return _ErrorsCount; }
            set { this.RaiseAndSetIfChanged(x => x.ErrorsCount, value); }
        }

        bool _Completed;
        public bool Completed
        {
            get { return _Completed; }
            set { this.RaiseAndSetIfChanged(x => x.Completed, value); }
        }

        bool _IsFailed;
        public bool IsFailed
        {
            get { return _IsFailed; }
            set { this.RaiseAndSetIfChanged(x => x.IsFailed, value); }
        }

        public virtual string Subject
        {
            get { return string.Format("Processed {0} of {1}.", Processed, Total); }
            // The empty setter lets subclasses override Subject as a settable property. On types
            // that keep this body, an assigned value is discarded.
            set { }
        }
    }
}
