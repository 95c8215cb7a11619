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
            Assert.Null(TaskNames.FromActivity(null));
            Assert.Null(ProjectNames.MapFrom(null));
        }

        [Fact]
        public void AProjectBecomesAProjectNameRecord()
        {
            var project = new Project
            {
                Id = "3", Name = "Site", ParentId = "1", ParentName = "Customers",
                ProjectStatusTreatAsCompleted = true, LastModificationDate = new DateTime(2024, 5, 1)
            };

            ProjectNames names = project;

            Assert.Equal("3", names.Id);
            Assert.Equal("Site", names.Name);
            Assert.Equal("1", names.ParentId);
            Assert.Equal("Customers", names.ParentName);
            Assert.True(names.ProjectStatusTreatAsCompleted);
            Assert.Equal(project.LastModificationDate, names.LastModificationDate);
        }

        [Fact]
        public void AnActivityTemplateTakesTheActivityFieldsAndSharesItsAssignees()
        {
            var activity = new Activity
            {
                Name = "Draft", Description = "text", ProjectId = "3", ProjectName = "Site", ParentId = "11",
                ParentName = "Parent", PriorityId = "4", PriorityName = "High", TaskTypeId = "5",
                TaskTypeName = "Bug", StartDate = new DateTime(2024, 5, 1), Assignees = new List<string> { "Ann" }
            };

            var template = new ActivityTemplate(activity);

            Assert.Equal(("Draft", "text", "3", "Site", "11", "Parent"),
                (template.Name, template.Description, template.ProjectId, template.ProjectName, template.ParentId, template.ParentName));
            Assert.Equal(("4", "High", "5", "Bug", activity.StartDate),
                (template.PriorityId, template.PriorityName, template.TaskTypeId, template.TaskTypeName, template.StartDate));
            Assert.Same(activity.Assignees, template.Assignees);
        }
    }
}
