/*
 * Abstract base that carries a stream's content together with its content type, file name and a
 * string Id.
 */
using System.IO;

namespace Evtalix.EasyProjects.Client.Model
{

    public abstract class StreamEntity : INotQueryable, ICustomGetId
    {

        public string Id { get; set; }

        public Stream Stream { get; set; }

        public string ContentType { get; set; }

        public string FileName { get; set; }

    }
}
