/*
 * Describes one file attached to a message: its id, path and preview path, display name, type,
 * version number, and whether a thumbnail can be produced for it.
 */
using System;
using Evtalix.EasyProjects.Client;

namespace Evtalix.Services.EasyProjects.Client.Model.MessageBoard
{
    public class AttachmentModel
    {
        public AttachmentModel()
        {
        }

        public int AttachmentID { get; set; }
        public string Path { get; set; }
        public string PreviewPath { get; set; }

        public string Name { get; set; }
        public string Type { get; set; }
        public int Version { get; set; }

        public bool CanHaveThumbnail { get; set; }
    }
}
