/*
 * Tests the conversions from Activity to TaskNames, and from null to ProjectNames. The conversion
 * parses the project, priority and status ids to numbers and keeps the other fields. A null or
 * unparsable project id throws, and a null entity gives null.
 */
using System;
using System.Collections.Generic;
using Evtalix.Model;
using Xunit;

namespace Evtalix.Tests.Model
{
    /// <summary>
    /// The short records the sync caches keep: an activity's string ids become numbers, a missing
    /// project id is an error, and a missing entity gives no record.
    /// </summary>
    public class IdRulesTests
    {
        [Fact]
        public void AnActivityBecomesATaskNameRecordWithNumericIds()
        {
            var changed = new DateTime(2024, 5, 1);
            var activity = new Activity
            {
                Id = "12", Name = "Draft", ProjectId = "3", ProjectName = "Site", ParentId = "11",
                PriorityId = "4", PriorityName = "High", TaskStatusId = "2", CreatorId = 7,
                LastModificationDate = changed, Assignees = new List<string> { "Ann" }
            };

            // The implicit conversion parses ProjectId "3", PriorityId "4" and TaskStatusId "2" to
            // 3, 4 and 2. Id and ParentId stay strings, and CreatorId is already an int.
            TaskNames names = activity;

            Assert.Equal("12", names.Id);
            Assert.Equal("Draft", names.Name);
            Assert.Equal(3, names.ProjectId);
            Assert.Equal("Site", names.ProjectName);
            Assert.Equal("11", names.ParentId);
            Assert.Equal(4, names.PriorityId);
            Assert.Equal(2, names.TaskStatusId);
            Assert.Equal(7, names.CreatorId);
            Assert.Equal(changed, names.LastModificationDate);
        }

        /// <summary>
        /// Null and empty throw ArgumentException. "x" is not a number and throws FormatException.
        /// No case yields a record.
        /// </summary>
        [Theory]
        [InlineData(null, typeof(ArgumentException))]
        [InlineData("", typeof(ArgumentException))]
        [InlineData("x", typeof(FormatException))]
        public void AnActivityWithoutAUsableProjectIdGivesNoRecord(string projectId, Type error)
        {
            var activity = new Activity { Id = "12", ProjectId = projectId, PriorityId = "4", TaskStatusId = "2" };

            Assert.Throws(error, () => TaskNames.FromActivity(activity));
        }

        [Fact]
        public void AMissingEntityGivesNoRecord()
        {
            // A null source gives null rather than throwing, for both record types.
            Assert.Null(TaskNames.FromActivity(null));
            Assert.Null(ProjectNames.MapFrom(null));
        }
    }
}
