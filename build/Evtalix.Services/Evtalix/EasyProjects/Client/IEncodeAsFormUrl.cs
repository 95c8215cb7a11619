/*
 * Lets a type supply its own key and value pairs for form or query encoding.
 */
using System.Collections.Generic;

namespace Evtalix.EasyProjects.Client
{
    public interface IEncodeAsFormUrl
    {
        IEnumerable<KeyValuePair<string, string>> GetQueryArgs();
    }
}
