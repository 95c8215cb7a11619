/*
 * Progress message whose subject is free text set by the sender, stored and change-notified rather
 * than computed from the counts. ToString returns that text.
 */
using ReactiveUI;

// ReSharper disable NonConstantEqualityExpressionHasConstantResult

namespace Evtalix.Services.Messages
{
    public class SyncServiceProgress : SyncProgress
    {
        string _Subject;
        public override string Subject
        {
            get { return _Subject; }
            set { this.RaiseAndSetIfChanged(x => x.Subject, value); }
        }

        public override string ToString()
        {
            return Subject;
        }
    }
}
