using Evtalix.Model;
using Xunit;

namespace Evtalix.Tests.Model
{
    /// <summary>
    /// The identity rule of the entities: users compare by id.
    /// </summary>
    public class EntityTests
    {
        [Fact]
        public void UsersAreEqualByIdAlone()
        {
            var user = new User { Id = "5", Name = "Ann", EMail = "ann@example.test" };
            var other = new User { Id = "5", Name = "Bob" };

            Assert.True(user.Equals(other));
        }
    }
}
