/*
 * A Progress<ProgressInfo> type for sync progress that adds no members.
 */
using System;

namespace Evtalix.EasyProjects.Ui.Events
{
    public class SyncProgress : Progress<ProgressInfo>
    {
    }
}
