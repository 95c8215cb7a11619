/*
 * Type-keyed template map used by TypedTemplateSelector's Templates property.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Evtalix.Framework.Ui.Behaviours.TemplateSelectors
{
    public class TypedTemplatesDictionary : Dictionary<Type, DataTemplate>
    {
    }
}
