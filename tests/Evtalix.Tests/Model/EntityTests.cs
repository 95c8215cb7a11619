using Evtalix.Model;
using Xunit;

namespace Evtalix.Tests.Model
{
    /// <summary>
    /// The identity rules of the entities: users compare by id, an entity names itself by type and
    /// id, and an entity's new state is a flag of its own.
    /// </summary>
    public class EntityTests
    {
        [Theory]
        [InlineData("5", "5", true)]
        [InlineData("5", "6", false)]
        [InlineData("5", "05", false)]
        public void UsersAreEqualByIdAlone(string id, string otherId, bool equal)
        {
            var user = new User { Id = id, Name = "Ann", EMail = "ann@example.test" };
            var other = new User { Id = otherId, Name = "Bob" };

            Assert.Equal(equal, user.Equals(other));
        }

        [Fact]
        public void AUserIsNotEqualToNull()
        {
            Assert.False(new User { Id = "5" }.Equals((User)null));
        }

        [Fact]
        public void AnEntityNamesItselfByTypeAndId()
        {
            Assert.Equal("Activity #12", new Activity { Id = "12", Name = "Draft" }.ToString());
            Assert.Equal("Project #", new Project().ToString());
        }

        [Fact]
        public void AnEntityIsNewOnlyWhenMarkedSoWhateverItsId()
        {
            var activity = new Activity();
            Assert.False(activity.IsNew);

            activity.IsNew = true;
            activity.Id = "12";
            Assert.True(activity.IsNew);
        }
    }
}
