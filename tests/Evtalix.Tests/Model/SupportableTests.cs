using System.Collections.Generic;
using Evtalix.Model;
using Evtalix.Model.Base;
using Xunit;

namespace Evtalix.Tests.Model
{
    /// <summary>
    /// How a value the service does not carry reads: the imports and exports skip what reads as not
    /// supported.
    /// </summary>
    public class SupportableTests
    {
        [Fact]
        public void AnUnsetSupportableMemberReadsAsNotSupported()
        {
            var attachment = new Attachment();

            Assert.False(attachment.TaskId.IsSupported);
            Assert.False(attachment.TaskId.HasValue);
            Assert.Equal(string.Empty, attachment.TaskId.ToString());
            Assert.False(new TimeEntry().Billable.IsSupported);
        }

        [Theory]
        [InlineData("7", true)]
        [InlineData(null, false)]
        public void AnAssignedValueReadsAsSupportedEvenWhenNull(string taskId, bool hasValue)
        {
            var attachment = new Attachment { TaskId = taskId };

            Assert.True(attachment.TaskId.IsSupported);
            Assert.Equal(hasValue, attachment.TaskId.HasValue);
            Assert.Equal(taskId, (string)attachment.TaskId);
        }

        [Fact]
        public void ZeroIsAValueAndFalseIsNotMissing()
        {
            var entry = new TimeEntry { Billable = false };
            var attachment = new Attachment { MessageId = 0 };

            Assert.True(entry.Billable.IsSupported);
            Assert.True(entry.Billable.HasValue);
            Assert.True(attachment.MessageId.HasValue);
        }

        [Fact]
        public void MarkingAMemberNotSupportedAgainNotifiesAndEqualValuesDoNot()
        {
            var attachment = new Attachment { ProjectId = "3" };
            var changes = new List<string>();
            attachment.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            attachment.ProjectId = "3";
            attachment.ProjectId = new Supportable<string>();

            Assert.Equal(new[] { nameof(Attachment.ProjectId) }, changes);
            Assert.False(attachment.ProjectId.IsSupported);
        }

        [Fact]
        public void ANotSupportedListReadsAsNotSupportedWhateverItHolds()
        {
            var list = NotSupportedList<User>.GetEmpty();
            list.Add(new User());

            Assert.False(((ISupportableObject)list).IsSupported);
            Assert.IsAssignableFrom<INotSupported>(list);
        }

        [Fact]
        public void AnEntityIsSupportedUntilMarkedOtherwise()
        {
            var user = new User();
            Assert.True(user.IsSupported);

            user.IsSupported = false;
            Assert.False(((ISupportableObject)user).IsSupported);
        }
    }
}
