using System;

namespace Evtalix.Framework
{
    /// <summary>
    /// Where and as whom a connection signs in to the server.
    /// </summary>
    public interface IClientSettings
    {
        Uri EasyProjectsRoot { get; set; }

        string UserName { get; set; }

        string Password { get; set; }

        bool UseWindowsCredential { get; set; }

        bool IsDisplayCompletedProjects { get; set; }
    }
}
