/*
 * Lists the two shapes an avatar can be drawn in.
 */
namespace Evtalix.SimpleAvatar
{
    public enum AvatarType
    {
        Rectangle,
        Ellipse
    }   
}
