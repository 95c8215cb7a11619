/*
 * Tests that Task.Validate refuses a task whose project, status, type or priority id is 0. The
 * error message names the task and the missing field.
 */
using System;
using System.Collections.Generic;
using Evtalix.Model;
using Xunit;

namespace Evtalix.Tests.Model
{
    /// <summary>
    /// The task model over TaskModelAdapter: it refuses to be saved without project, status, type and priority.
    /// </summary>
    public class TaskModelAdapterTests
    {
        /// <summary>
        /// Every required id is non-zero, so each case zeroes exactly one.
        /// </summary>
        private static Task ValidTask() => new Task
        {
            TaskId = 12, Name = "Draft", ProjectId = 1, TaskStatusId = 2, TaskTypeId = 3, PriorityId = 4
        };

        [Theory]
        [InlineData(nameof(Task.ProjectId), "has empty Project")]
        [InlineData(nameof(Task.TaskStatusId), "has empty Task Status")]
        [InlineData(nameof(Task.TaskTypeId), "has empty Task Type")]
        [InlineData(nameof(Task.PriorityId), "has empty Priority")]
        public void ATaskWithoutARequiredIdIsRefused(string member, string message)
        {
            var task = ValidTask();
            // Reflection sets the named id to 0, the value Validate treats as empty.
            typeof(Task).GetProperty(member).SetValue(task, 0);

            var error = Assert.Throws<InvalidOperationException>(() => task.Validate());
            // Example: a zeroed ProjectId gives "'Draft' (ID:12) has empty Project".
            Assert.Equal("'Draft' (ID:12) " + message, error.Message);
        }
    }
}
