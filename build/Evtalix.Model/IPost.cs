using System;
using Evtalix.Model.Enums;

namespace Evtalix.Model
{
    // Reference for IPost on Comment and Task Attachment
    public interface IPost
    {
        /// <summary>
        /// Keeps both UserId and User; nothing here keeps the two in step.
        /// </summary>
        DateTime PostDate { get; set; }
        User User { get; set; }
        int UserId { get; set; }
        bool IsNew { get; set; }
    }
}
