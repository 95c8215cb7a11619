/*
 * A news post with a title, description, summary, posting date, the project it belongs to and the
 * posting user. Each setter returns early on an equal value and otherwise stores the value and
 * calls NotifyOfPropertyChange with the property name.
 */
using Evtalix.Model.Base;
using System;

namespace Evtalix.Model
{
    public class News : EntityBase
    {
        /// <summary>
        /// Description is backed by _desc. The project and the user are each held as a separate id
        /// and name, which this class never cross-checks.
        /// </summary>
        string _title, _desc, _summary, _projectName, _userName;
        DateTime _postDate;
        int _projectId, _userId;
        Uri _projectLink;

        public string Title
        {
            get { return _title; }
            set
            {
                if ( string.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value; NotifyOfPropertyChange("Title");
            }
        }

        public string Description
        {
            get { return _desc; }
            set
            {
                if (string.Equals(_desc, value, StringComparison.Ordinal)) return;
                _desc = value; NotifyOfPropertyChange("Description");
            }
        }

        public string Summary
        {
            get { return _summary; }
            set
            {
                if (string.Equals(_summary, value, StringComparison.Ordinal)) return;
                _summary = value; NotifyOfPropertyChange("Summary");
            }
        }

        /// <summary>
        /// DateTime.Equals compares ticks only, so changing just the Kind of an otherwise equal
        /// PostDate does not notify.
        /// </summary>
        public DateTime PostDate
        {
            get { return _postDate; }
            set
            {
                if (DateTime.Equals(_postDate, value)) return;
                _postDate = value; NotifyOfPropertyChange("PostDate");
            }
        }

        /// <summary>
        /// Setting ProjectId does not update ProjectName or ProjectLink; callers must keep the
        /// three consistent.
        /// </summary>
        public int ProjectId
        {
            get { return _projectId; }
            set
            {
                if (_projectId == value) return;
                _projectId = value; NotifyOfPropertyChange("ProjectId");
            }
        }

        public string ProjectName
        {
            get { return _projectName; }
            set
            {
                if (string.Equals(_projectName, value, StringComparison.Ordinal)) return;
                _projectName = value; NotifyOfPropertyChange("ProjectName");
            }
        }

        /// <summary>
        /// Uri overloads ==, so a new Uri built from the same address compares equal and skips the
        /// update, while null against a Uri counts as a change.
        /// </summary>
        public Uri ProjectLink
        {
            get { return _projectLink; }
            set
            {
                if (_projectLink == value) return;
                _projectLink = value; NotifyOfPropertyChange("ProjectLink");
            }
        }

        public int UserId
        {
            get { return _userId; }
            set
            {
                if (_userId == value) return;
                _userId = value; NotifyOfPropertyChange("UserId");
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                if ( string.Equals(_userName, value, StringComparison.Ordinal)) return;
                _userName = value; NotifyOfPropertyChange("UserName");
            }
        }

    }
}
