/*
 * Defines six comparison operators for filter conditions, numbered 0 to 5 in declaration order.
 */
namespace Evtalix.EasyProjects.Client
{
    public enum FilterOperator : int
    {
        Equal          , // 0
        NotEqual       , // 1
        Greater        , // 2
        GreaterOrEqual , // 3
        Less           , // 4
        LessOrEqual    , // 5

    }
}
