using Evtalix.Model;
using Xunit;

namespace Evtalix.Tests.Model
{
    /// <summary>
    /// How a value the service does not carry reads: the project attachments tab asks the account's
    /// build version whether it is supported before it reads it.
    /// </summary>
    public class SupportableTests
    {
        [Fact]
        public void AnUnsetSupportableMemberReadsAsNotSupportedAndAnAssignedOneAsSupported()
        {
            Assert.False(new AccountInfo().BuildVersion.IsSupported);

            var attachment = new Attachment { TaskId = "7" };
            Assert.True(attachment.TaskId.IsSupported);
            Assert.Equal("7", (string)attachment.TaskId);
        }
    }
}
