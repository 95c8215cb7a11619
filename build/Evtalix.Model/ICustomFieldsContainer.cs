using Evtalix.Model.Enums;
using System.Collections.Generic;

namespace Evtalix.Model
{
    // Reference for ICustomFieldsContainer on Task model
    public interface ICustomFieldsContainer
    {
        List<CustomFieldValuePair> CustomFields { get; set; }
    }
}
