/*
 * Exposes a ribbon view model to Office through IRibbonExtensibility and IReflect. Office asks for
 * the ribbon XML through GetCustomUI. Each call runs the factory, keeps the model it returns and
 * switches the reflected type to that model's type. All IReflect lookups and InvokeMember then
 * resolve against that type. Because COM interop consults IReflect for late-bound name lookups,
 * ribbon callbacks named in the XML reach the model's methods.
 */
using Microsoft.Office.Core;
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Evtalix.Office.Common
{
	/// <summary>
	/// Represents a proxy bridge over <see cref="RibbonViewModelBase"/> to expose an <see cref="IRibbonExtensibility"/> implementation.
	/// The ribbon view model is created on the first <see cref="GetCustomUI"/> call;
	/// reflection requests and member invocations are then forwarded to it.
	/// </summary>
	[ComVisible(true)]
	public class RibbonExtensibilityProxy : IReflect, IRibbonExtensibility
	{
		private readonly Func<IRibbonViewModel> _init;

		/// <summary>
		/// Holds the proxy's own type until GetCustomUI runs. Reflection requests made before that
		/// describe the proxy, not the model.
		/// </summary>
		private Type _ribbonType;
		private IRibbonViewModel model;

		public RibbonExtensibilityProxy(Func<IRibbonViewModel> init)
		{
			_init = init;
			_ribbonType = GetType();
		}

		public string GetCustomUI(string RibbonID)
		{
			EvtalixOutlookAddinBase.WriteTimingLog($"RibbonExtensibilityProxy.GetCustomUI --> {EvtalixOutlookAddinBase.watch.ElapsedMilliseconds}");

			EvtalixOutlookAddinBase.ExecuteWithMessage(() =>
			{
				// The factory is called on every GetCustomUI call, not only the first. Each call
				// replaces the previously held model.
				model = _init();
			});
			// After initialization, the reflected type is switched to the model's type so later
			// callbacks bind to the model's members.
			_ribbonType = model.GetType();

			EvtalixOutlookAddinBase.WriteTimingLog($"RibbonExtensibilityProxy.GetCustomUI Initialized --> {EvtalixOutlookAddinBase.watch.ElapsedMilliseconds}");

			return model.GetCustomUI(RibbonID);
		}

		#region  IReflect

		public MethodInfo GetMethod(string name, BindingFlags bindingAttr, Binder binder, Type[] types, ParameterModifier[] modifiers)
		{
			return _ribbonType.GetMethod(name, bindingAttr, binder, types, modifiers);
		}

		public MethodInfo GetMethod(string name, BindingFlags bindingAttr)
		{
			return _ribbonType.GetMethod(name, bindingAttr);
		}

		public MethodInfo[] GetMethods(BindingFlags bindingAttr)
		{
			return _ribbonType.GetMethods(bindingAttr);
		}

		public FieldInfo GetField(string name, BindingFlags bindingAttr)
		{
			return _ribbonType.GetField(name, bindingAttr);
		}

		public FieldInfo[] GetFields(BindingFlags bindingAttr)
		{
			return _ribbonType.GetFields(bindingAttr);
		}

		public PropertyInfo GetProperty(string name, BindingFlags bindingAttr, Binder binder,
			Type returnType, Type[] types, ParameterModifier[] modifiers)
		{
			return _ribbonType.GetProperty(name, bindingAttr, binder, returnType, types, modifiers);
		}

		public PropertyInfo GetProperty(string name, BindingFlags bindingAttr)
		{
			return _ribbonType.GetProperty(name, bindingAttr);
		}

		public PropertyInfo[] GetProperties(BindingFlags bindingAttr)
		{
			return _ribbonType.GetProperties(bindingAttr);
		}

		public MemberInfo[] GetMember(string name, BindingFlags bindingAttr)
		{
			return _ribbonType.GetMember(name, bindingAttr);
		}

		public MemberInfo[] GetMembers(BindingFlags bindingAttr)
		{
			return _ribbonType.GetMembers(bindingAttr);
		}

		/// <summary>
		/// Reports the model's type once initialized, so late-bound callers see the model's members
		/// rather than the proxy's.
		/// </summary>
		public Type UnderlyingSystemType => _ribbonType.UnderlyingSystemType;

		public object InvokeMember(string name, BindingFlags invokeAttr, Binder binder, object target,
			object[] args, ParameterModifier[] modifiers, CultureInfo culture, string[] namedParameters)
		{
			object obj = model;
			// Before a model exists, or while the reflected type is still the proxy's, members are
			// invoked on the proxy itself. This lets an early late-bound GetCustomUI call reach
			// this class.
			if (model == null || _ribbonType == typeof(RibbonExtensibilityProxy))
			{
				obj = this;
			}
			object ret = null;
			// The invocation runs inside ExecuteWithMessage. ret stays null unless the invocation
			// completes and assigns it.
			EvtalixOutlookAddinBase.ExecuteWithMessage(() =>
			{
				ret = _ribbonType.InvokeMember(name, invokeAttr, binder, obj, args, modifiers, culture, namedParameters);
			});
			return ret;
		}

		#endregion
	}
}
