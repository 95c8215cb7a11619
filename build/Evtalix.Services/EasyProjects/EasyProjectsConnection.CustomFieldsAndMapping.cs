/*
 * Loads one project's tasks from the Easy Projects API and turns each into an Activity whose
 * custom field values are normalized for display. GetTasksInProject fetches the project and users,
 * then runs the task query and the task list query side by side, joins them by TaskID and passes
 * each pair to MapActivityData. GetActivityCustomFieldsInternal builds the custom field metadata
 * from field definitions, list values and portfolio restrictions. MapActivityData uses the
 * metadata returned by GetActivityCustomFields. Two helpers set CustomField.IsVisible, one by task
 * type and one by portfolio restriction.
 */
using Evtalix.EasyProjects.Client;
using Evtalix.EasyProjects.Client.Model;
using Evtalix.Framework.Infrastructure;
using Evtalix.Model;
using Evtalix.Model.Base;
using Evtalix.Services.EasyProjects.Client.Model;
using Caliburn.Micro;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Model.Enums;
using Evtalix.Framework;
using Activity = Evtalix.Model.Activity;
using CustomFieldDataType = Evtalix.EasyProjects.Client.Model.CustomFieldDataType;

namespace Evtalix.Services.EasyProjects
{
    public partial class EasyProjectsConnection : ConnectionBase, IConnection
    {
        /// <summary>
        /// Returns only tasks that have a list row. Each task's parent name is looked up among this
        /// project's list rows, so a parent missing from them gives a null ParentName. The creator
        /// name comes from the user whose Id equals the string form of TaskCreatorUser_UserID.
        /// </summary>
        public async Task<IList<Activity>> GetTasksInProject(int projectId)
        {
            var client = Client;
            // Project and users are awaited one after the other, before either task query starts.
            var project = await GetProject(projectId);
            var users = await GetUsers();

            // Execute is not awaited here, so both queries are in flight at once and WhenAll below
            // waits for the pair.
            var taskQuery = client.Query<Evtalix.EasyProjects.Client.Model.Task>().FilterByEqual(x => x.ProjectID, projectId).Execute();
            var taskLisDataQauery = client.Query<APITaskList>().FilterByEqual(x => x.Task_ProjectID, projectId).Execute();
            
            await  System.Threading.Tasks.Task.WhenAll(taskQuery,taskLisDataQauery);
            
            // Both tasks have already completed by now, so these awaits only unwrap their results.
            var activities = await taskQuery;
            var taskListData = await taskLisDataQauery;
            var customFields = await GetActivityCustomFields();
            // A task with no list row of the same TaskID is left out; if TaskIDs repeat, the first
            // row wins.
            var activities_lookup = taskListData.ToLookup(x => x.Task_TaskID);

              
            // we map here on the client because EP api doesn't allow retrieve some columns like FIXEDSTATUSID and FIXEDCATEGORYID

            var result = activities
                .Select(taskItem => new   
                {
                    taskItem = taskItem,
                    actList = activities_lookup[taskItem.TaskID].FirstOrDefault(),
                })
                .Where(a => a.actList != null)
                .Select(a =>new {
                    a.taskItem,
                    a.actList,
                    parent = a.taskItem.ParentID.IsEmptyOrNullId() 
                                ? null 
                                : activities_lookup[a.taskItem.ParentID.Value].FirstOrDefault()
                })
                .Select(a =>
                    MapActivityData(a.actList, project, a.taskItem, a.parent?.Task_Name, users.FirstOrDefault(u => u.Id == a.actList.TaskCreatorUser_UserID.ToStringId())?.Name, customFields))
                ;

            // The query above is deferred; ToList runs the join and every MapActivityData call
            // once, here.
            return result.ToList();
        }
        /// <summary>
        /// Only awaits the _customFields field, so every caller gets the same metadata list.
        /// </summary>
        private async Task<IList<CustomFieldMetadata>> GetActivityCustomFields()
        {
            return await _customFields;
        }

        /// <summary>
        /// Sets every flag in the list, so any earlier visibility setting is overwritten.
        /// </summary>
        private void UpdateCustomFieldVisibilityForTaskType(IList<CustomField> list, TaskTypeID? taskTypeId = null)
        {
            foreach (var cf in list) 
            {
                // A null task type shows every field. Otherwise a field is shown only if its
                // TaskTypes holds the numeric value of the type, and null TaskTypes hides it. For
                // example, type Issue against TaskTypes {Task} gives false.
                cf.IsVisible =  taskTypeId== null || (cf.TaskTypes?.Contains((int)taskTypeId.Value)??false);
            }
        }
        
        /// <summary>
        /// Only ever turns fields off, so it must run after the task-type pass, or that pass would
        /// show the hidden fields again.
        /// </summary>
        private void UpdateCustomFieldVisibilityForRestrict(IList<CustomField> list, int? portfolioId)
        {
            // Unrestricted fields are skipped. A restricted field is hidden when there is no
            // portfolio id, or when its RestrictedValues lack that id.
            foreach (var cf in list.Where(x => x.IsRestricted&&(portfolioId.IsEmptyOrNullId()||!x.RestrictedValues.Contains(portfolioId.Value)))) 
            {
                cf.IsVisible =  false;
            }
        }
        
        private async Task<IList<CustomFieldMetadata>> GetActivityCustomFieldsInternal()
        {
            var client = Client;
            // The three lists are fetched one after another and then joined in memory by FieldID.
            var fields = await Client.All<CustomFieldMeta>();
            var values = await client.All<CustomFieldMetaListValue>();
            var restrictions = await client.All<CustomFieldRestrictions>();

            // Fields come out in their Order. A field whose entity ID maps to no task type is
            // dropped by the Where at the end.
            var custom_fields = fields
                .OrderBy(x=>x.Order)
                .Select(fm =>
                {
                    // AvailableValues holds value IDs as strings in value Order, and ValuePairs
                    // maps each ID string to its display text. ToDictionary throws if one field
                    // has two rows with the same FieldValueID.
                    var availableValues = values.Where(v => v.FieldID == fm.FieldID).OrderBy(x => x.Order).Select(fv => fv.FieldValueID.ToStringId()).ToList();
                    var valuePairs = values.Where(v => v.FieldID == fm.FieldID).ToDictionary(k => k.FieldValueID.ToStringId(), v => v.Value);
                    var fieldType = ToFieldType(fm.FieldDataTypeID, fm.IsNumeric);

                    // exception for boolean fields, fake available values 1/0 with visible pairs 1->Yes, 0->No
                    if(fieldType == FieldType.Boolean)
                    {
                        availableValues = new List<string> { "1", "0" };
                        valuePairs = new Dictionary<string, string> { { "1", "Yes" }, { "0", "No" } };
                    }
                    // Identity fields are never required. RestrictedPortfolioIds is filled only
                    // for restricted fields and skips restriction rows without a portfolio.
                    return new CustomFieldMetadata
                    {
                        Id = fm.FieldID.ToStringId(),
                        DisplayName = fm.DisplayName,
                        Description=fm.Description,
                        Name = fm.FieldName,
                        FieldName = fm.FieldName,
                        FieldTypeEnum = fieldType,
                        IsRequired = !(fm.IsIdentity ?? false) && fm.IsRequired,
                        AvailableValues = availableValues,
                        IsRestricted = fm.IsRestricted,
                        RestrictedPortfolioIds = fm.IsRestricted?restrictions.Where(x=>x.FieldID==fm.FieldID&&x.PortfolioID!=null).Select(x=>x.PortfolioID.Value).ToList():new List<int>(),
                        ValuePairs = valuePairs,
                        TaskTypeIds = getTaskTypesForCustomField(fm.EntityID).Select(x=>(int)x).ToList()
                    };
                }).Where(x=>x.TaskTypeIds.Count>=1) //exclude now empty entries
                .ToList();

            return custom_fields;
        }

        #region Mappings
        /// <summary>
        /// Most columns come from the task list row. Description, billing, project membership, last
        /// modification and the raw custom field values come from the task record.
        /// </summary>
        private Activity MapActivityData(APITaskList taskListData, ProjectNames project, Evtalix.EasyProjects.Client.Model.Task activity, string parentName, string creatorName, IList<CustomFieldMetadata> customFields)
        {
            // Assignees arrives as one newline-separated string, and null gives an empty list.
            // Only an IsCurrentUserAssignee of exactly 1 sets the flag and puts the task on the
            // MyWork tab.
            var fts = new Activity
            {
                Id = taskListData.Task_TaskID.ToStringId(),
                IsNew = false,
                Description = activity.Description,
                Name = taskListData.Task_Name,
                TaskTypeId = taskListData.Task_TaskTypeID.ToStringId(),
                TaskTypeName = taskListData.TaskType_Name,
                ParentId = taskListData.Task_ParentID.ToStringId(),
                ParentName =parentName,
                ProjectId = taskListData.Task_ProjectID.ToStringId(),
                ProjectName = project.Name,
                ProjectStatusTreatAsCompleted = project.ProjectStatusTreatAsCompleted,
                TaskStatusId = taskListData.Task_TaskStatusID.ToStringId(),
                TaskStatusName = taskListData.TaskStatus_Name,
                TaskStatusCompleted = taskListData.TaskStatus_TreatAsCompleted,
                PriorityId = taskListData.Task_PriorityID.ToStringId(),
                PriorityName = taskListData.TaskPriority_Name,
                CategoryId = taskListData.Task_CategoryID,
                CategoryName = taskListData.Category_Name,
                CreatorId = taskListData.TaskCreatorUser_UserID,
                IsProjectMember = activity.IsProjectMember,
                Progress = taskListData.Task_Progress,
                Approved = taskListData.Task_Approved,
                IsMilestone = taskListData.Task_IsMilestone ?? false,
                EstimatedHours = taskListData.Task_EstimatedHours,
                ActualHours = taskListData.TaskAggregatedValues_ActualHours,
                ChildsEstimatedHours = taskListData.TaskAggregatedValues_ChildsEstimatedHours,
                Duration = taskListData.Task_Duration,
                HoursLeft = taskListData.Task_HoursLeft,
                BillingType = activity.BillingType ?? 4, // default  Not Billable
                BillingAmount = activity.BillingAmount,
                Budget = activity.Budget,
                Billed = activity.Billed,
                StartDate = taskListData.Task_StartDate,
                EndDate = taskListData.Task_EndDate,
                IsEndDateSelected = taskListData.Task_IsEndDateSelected ?? false,
                ActualCompletionDate = taskListData.Task_ActualCompletionDate,
                CreationDate = taskListData.Task_CreationDate,
                FixedDate = taskListData.Task_FixedDate,
                LastModificationDate = activity?.LastModificationDate,
                CreatorName = creatorName,
                IsCurrentUserAssignee = taskListData.IsCurrentUserAssignee != null && taskListData.IsCurrentUserAssignee == 1,
                Assignees = taskListData.Assignees != null ? taskListData.Assignees.Split('\n').ToList() : new List<string>(),
                CanEdit = taskListData.CanEdit,
                CanDelete = taskListData.CanDelete,
                CanCreateTimeEntries = taskListData.CanCreateTimeEntries,
                CanViewMembersAndAssignees = taskListData.CanViewMembersAndAssignees,
                HomePageTab = (taskListData.IsCurrentUserAssignee != null && taskListData.IsCurrentUserAssignee == 1) ? HomePageTab.MyWork : HomePageTab.Absent,
                
                CustomFields = customFields
                .OrderBy(x=>x.Order)
                .Select(field =>
                {
                    // Matches by comparing the field ID's string form with the metadata Id. A task
                    // without a value for a field still gets an entry, with a null value.
                    var fv = activity.CustomFields.FirstOrDefault(cf => cf.Field.FieldID.ToStringId() == field.Id);
                    // Visibility here depends only on the task's own TaskTypeID, not on portfolio
                    // restrictions.
                    var isVisibleForTaskType =field.TaskTypeIds != null && field.TaskTypeIds.Contains(activity.TaskTypeID);
                    // The branches below form an else-if chain, so each value gets at most one
                    // conversion. Date, Boolean and Decimal values never reach the list lookup.
                    var value = fv?.Value;

                    // convert DateTime to correct String format
                    if (field.FieldTypeEnum == FieldType.Date && !value.IsNullOrEmpty())
                    {
                        // Parses in the current culture, and the reformat drops any time part.
                        if (DateTime.TryParse(value, out DateTime dateValue))
                        {
                            value = dateValue.ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            // An unparseable date is kept as received, only logged.
                            _logger.Warn("Can't parse date field " + field.DisplayName + " value " + value);
                        }

                    }

                    // convert Bool to correct "1"/"0" format
                    else if (field.FieldTypeEnum == FieldType.Boolean && !value.IsNullOrEmpty() && value != "0" && value != "1")
                    {
                        // Values already "0" or "1" skip this branch. bool.TryParse ignores case,
                        // so "True" becomes "1" and "false" becomes "0".
                        if (bool.TryParse(value, out bool boolValue))
                        {
                            value = boolValue ? "1" : "0";
                        }
                        else
                        {
                            _logger.Warn("Can't parse bool field " + field.DisplayName + " value " + value);
                        }

                    }

                    // convert Decimal to string in the current culture format
                    else  if (field.FieldTypeEnum == FieldType.Decimal && !value.IsNullOrEmpty())
                    {
                        // The API value is read with invariant rules and written in the user's
                        // culture. For example, "1234.5" becomes "1234,5" under a culture that
                        // uses a decimal comma.
                        if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal decValue))
                        {
                            value = decValue.ToString(CultureInfo.CurrentCulture);
                        }
                        else
                        {
                            _logger.Warn("Can't parse decimal field " + field.DisplayName + " value " + value);
                        }

                    }
                    // detect name for List values and replace with Id
                    else if (field.ValuePairs != null && field.ValuePairs.Count >= 1 && !value.IsNullOrEmpty())
                    {
                        // The task carries the display text of a list value, so this reverse
                        // lookup turns it back into the value ID. When nothing matches, the
                        // default pair has a null Key, which leads to the warning. With duplicate
                        // texts, the first pair in dictionary order wins.
                        string valueString = field.ValuePairs?.FirstOrDefault(vp => vp.Value == value).Key;

                        if (valueString != null)
                        {
                            value = valueString;
                        }

                        else
                        {
                            _logger.Warn("Can't find value pair for field " + field.DisplayName + " value " + value);
                        }


                    }

                    // The value is wrapped in a one-element array even when it is null.
                    return new CustomField(field)
                        {
                            IsVisible= isVisibleForTaskType,
                            Values=new[]{value},
                        };
                    
                })
                .Where(x => x != null)
                .ToList()
            };
            return fts;
        }
        /// <summary>
        /// Entity ID 8 maps to all three task types and 2, 3 and 4 to one each. Any other ID gives
        /// an empty list, which removes the field in GetActivityCustomFieldsInternal.
        /// </summary>
        private IList<TaskTypeID> getTaskTypesForCustomField(int entityId)
        {

           switch (entityId)
            {
                case 8:
                        return new List<TaskTypeID>{ TaskTypeID.Task, TaskTypeID.Issue, TaskTypeID.Request };
                case 2:
                        return new List<TaskTypeID>{ TaskTypeID.Task} ;
                case 3:
                        return new List<TaskTypeID>{ TaskTypeID.Request} ;
                case 4:
                        return new List<TaskTypeID>{ TaskTypeID.Issue} ;
                default:
                        return new List<TaskTypeID>();
            }

        }
        /// <summary>
        /// An unknown data type throws, and the exception propagates out of
        /// GetActivityCustomFieldsInternal for the whole field list.
        /// </summary>
        private FieldType ToFieldType(CustomFieldDataType fieldDataType, bool? isNumeric)
        {
            switch (fieldDataType)
            {
                case CustomFieldDataType.String:
                    return FieldType.String;
                case CustomFieldDataType.Numeric:
                    {
                        // Numeric fields become Integer only when isNumeric is true. False or null
                        // gives Decimal, and those values are then reformatted by culture in
                        // MapActivityData.
                        if (isNumeric ?? false)
                        {
                            return FieldType.Integer;
                        }
                        return FieldType.Decimal;
                    }
                case CustomFieldDataType.Date:
                    return FieldType.Date;
                case CustomFieldDataType.Boolean:
                    return FieldType.Boolean;
                case CustomFieldDataType.List:
                    return FieldType.List;
                case CustomFieldDataType.TextArea:
                    return FieldType.TextArea;
                case CustomFieldDataType.TextAreaRich:
                    return FieldType.TextAreaRich;
                case CustomFieldDataType.Hyperlink:
                    return FieldType.Hyperlink;
                default:
                    throw new ArgumentOutOfRangeException(nameof(fieldDataType), fieldDataType, null);
            }

        }
        #endregion
    }
}
