/*
 * Concrete entity that adds no members of its own to EntityBase.
 */
namespace Evtalix.Model
{
    using Evtalix.Model.Base;

    public class Category : EntityBase
    {
    }
}
