/*
 * Declares the connection's internal priority ids; Default, valued zero, is the only member.
 */
namespace Evtalix.Services.EasyProjects
{
    public partial class EasyProjectsConnection : ConnectionBase, IConnection
    {
        internal enum PriorityInternalID
        {
            Default = 0,
        }
    }
}
