using System;
using System.Collections.Generic;
using Evtalix.Model;
using Xunit;

namespace Evtalix.Tests.Model
{
    /// <summary>
    /// The task model over TaskModelAdapter: its id follows the task id, it refuses to be saved
    /// without project, status, type and priority, and it notifies only real changes.
    /// </summary>
    public class TaskModelAdapterTests
    {
        private static Task ValidTask() => new Task
        {
            TaskId = 12, Name = "Draft", ProjectId = 1, TaskStatusId = 2, TaskTypeId = 3, PriorityId = 4
        };

        [Fact]
        public void TheIdFollowsTheTaskId()
        {
            var task = new Task();
            Assert.Equal("0", task.Id);
            Assert.True(task.Id.IsEmptyId());

            task.TaskId = 12;
            Assert.Equal("12", task.Id);
            Assert.Equal("'Draft' (ID:12)", ValidTask().ToString());
        }

        [Fact]
        public void ACompleteTaskValidates()
        {
            ValidTask().Validate();
        }

        [Theory]
        [InlineData(nameof(Task.ProjectId), "has empty Project")]
        [InlineData(nameof(Task.TaskStatusId), "has empty Task Status")]
        [InlineData(nameof(Task.TaskTypeId), "has empty Task Type")]
        [InlineData(nameof(Task.PriorityId), "has empty Priority")]
        public void ATaskWithoutARequiredIdIsRefused(string member, string message)
        {
            var task = ValidTask();
            typeof(Task).GetProperty(member).SetValue(task, 0);

            var error = Assert.Throws<InvalidOperationException>(() => task.Validate());
            Assert.Equal("'Draft' (ID:12) " + message, error.Message);
        }

        [Fact]
        public void SettersNotifyOnlyRealChangesAndNothingWhileNotifyingIsOff()
        {
            var task = ValidTask();
            var changes = new List<string>();
            task.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            task.Name = "Draft";
            task.Name = "draft";
            task.EstimatedHours = 1.5m;
            task.EstimatedHours = 1.50m;
            task.ParentId = null;
            task.IsNotifying = false;
            task.Progress = 50;

            Assert.Equal(new[] { nameof(Task.Name), nameof(Task.EstimatedHours) }, changes);
            Assert.Equal(50, task.Progress);
        }

        [Fact]
        public void TheAttachmentListIsThereFromTheStart()
        {
            var task = new Task();

            Assert.Empty(task.Attachments);
            Assert.Same(task.Attachments, task.Attachments);
        }
    }
}
