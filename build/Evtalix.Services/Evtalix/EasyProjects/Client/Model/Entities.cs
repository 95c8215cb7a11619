/*
 * Declares four int-based enumerations used by the model classes: field data types, workflow event
 * kinds, custom field data types and field access levels. WorkflowEvent stores a
 * WorkflowEventType.
 */
using System.Runtime.Serialization;

namespace Evtalix.EasyProjects.Client.Model
{
    /// <summary>
    /// Members get implicit values 0 through 9 in declaration order, so inserting one mid-list
    /// shifts every later value. EnumMember without a Value keeps the member name for data contract
    /// serialization.
    /// </summary>
    public enum DataType : int
    {
        [EnumMember]
        Integer,

        [EnumMember]
        String,

        [EnumMember]
        HtmlText,

        [EnumMember]
        Date,

        [EnumMember]
        Bool,

        [EnumMember]
        Decimal,

        [EnumMember]
        MultilineText,

        [EnumMember]
        Password,

        [EnumMember]
        Stream,
        
        [EnumMember]
        Hyperlink
    }
    
    /// <summary>
    /// Values are grouped in blocks of ten by subject, for example 40 to 43 for the task lifecycle
    /// and 70 to 72 for task dependencies, which leaves room inside each block.
    /// </summary>
    public enum WorkflowEventType : int
    {
        Project_Add = 10,
        Project_Edit = 11,
        Project_Completed = 12,
        Project_Converted_From_Record = 13,
        Project_Members_Add = 20,
        Project_Members_EditRole = 21,
        Project_Members_EditPermissions = 22,
        Project_Members_Delete = 23,
        Project_Attachments_Add = 30,
        Project_Attachments_Edit = 31,
        Project_Attachments_Delete = 32,
        Project_Baseline_Capture = 33,
        Task_Add = 40,
        Task_Edit = 41,
        Task_Completed = 42,
        Task_Converted_From_Record = 43,
        /// <summary>
        /// Any use of this member in code is flagged by the Obsolete attribute, while the number 50
        /// still maps to it when converted from an int.
        /// </summary>
        [System.ObsoleteAttribute("Splitted to Task_Assignees_Add & Task_Assignees_Delete")]
        Task_Assignees_Edit = 50,
        Task_Assignees_Add = 51,
        Task_Assignees_Delete = 52,
        Task_Attachments_Add = 60,
        Task_Attachments_Edit = 61,
        Task_Attachments_Delete = 62,
        Task_Dependency_Add = 70,
        Task_Dependency_Edit = 71,
        Task_Dependency_Delete = 72,
        Project_Expense_Billed_Changed = 80,
        Project_Billed_Expense_Added = 81,
        Project_Billed_Expense_Changed = 82,
        Project_Billed_Expense_Deleted = 83,
        Attachment_Delete = 90,
        Message_Delete = 100
    }
    
    /// <summary>
    /// Values are explicit, so reordering members keeps their numbers. They are numbered apart from
    /// DataType: Date is 2 here but 3 there.
    /// </summary>
    public enum CustomFieldDataType : int
    {
        String = 0,
        Numeric = 1,
        Date = 2,
        Boolean = 3,
        List = 4,
        TextArea = 5,
        TextAreaRich = 6,
        Hyperlink = 7
    }
    
    /// <summary>
    /// ReadOnly is 0, so a default or uninitialized FieldAccessType reads as ReadOnly.
    /// </summary>
    public enum FieldAccessType
    {
        /* ReadOnly */
        ReadOnly = 0,

        /* Mandatory */
        Mandatory = 1,

        /* Optional */
        Optional = 2,

        /* Hidden */
        Hidden = 3
    }
}
