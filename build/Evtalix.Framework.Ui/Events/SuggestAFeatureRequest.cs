/*
 * On request, builds a short greeting template and passes it to the mail service with the subject
 * "Suggest a Feature" and an empty first argument.
 */
using System.Text;
using Evtalix.Framework.Common;
using Evtalix.Framework.Events;
using Caliburn.Micro;

namespace Evtalix.Framework.Ui.Events
{
    public class SuggestAFeatureRequest: StartableEventBase<SuggestAFeatureRequest>
    {
        public override void Handle(SuggestAFeatureRequest message)
        {

            var builder = new StringBuilder();
            // The verbatim strings keep their embedded line breaks, leaving blank lines in the
            // body for the user to fill.
            builder.AppendLine($@"Hello, 
");
            builder.AppendLine($@"I have an idea, 
 
");

            IoC.Get<IMailService>().SendToEvtalix("", "Suggest a Feature", builder.ToString());
        }
    }
}
