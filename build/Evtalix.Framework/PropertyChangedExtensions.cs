/*
 * Builds PropertyChanged subscriptions fluently. IfChanged picks the watched property names, Or
 * adds more, If adds filters, Trace adds loggers, and one of the Do methods ends the chain by
 * subscribing and returning an IDisposable that unsubscribes. The subscription shares the
 * builder's name and filter lists by reference, so Or or If calls made on the builder after Do
 * still change what the live subscription does.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Evtalix.Framework
{
	public static class PropertyChangedExtensions
	{
		/// <summary>
		/// Accepts only a direct member such as x =&gt; x.Name; for x =&gt; x.A.B the parent is a
		/// member access and NotSupportedException is thrown.
		/// </summary>
		public static IIfChangedResult<T> IfChanged<T, TProperty>(this T obj, Expression<Func<T, TProperty>> property) where T : class, INotifyPropertyChanged
		{
			var expression = property.Body as MemberExpression;
			if (expression == null) throw new ArgumentException("property must be a MemberExpression");
			var propertyName = expression.Member.Name;

			var parent = expression.Expression as MemberExpression;
			while (parent?.NodeType == ExpressionType.MemberAccess)
			{
				throw new NotSupportedException();
			}

			return new IfChangedResult<T>(obj, new List<string> { propertyName });
		}

		public static IIfChangedResult<T> IfChanged<T>(this T obj, string[] properties) where T : class, INotifyPropertyChanged
		{
			// The exception message is the parameter name.
			if (properties == null || properties.Length == 0) throw new ArgumentException(nameof(properties));
			return new IfChangedResult<T>(obj, properties.ToList());
		}

		[DebuggerStepThrough]
		internal class IfChangedResult<T> : IIfChangedResult<T> where T : class, INotifyPropertyChanged
		{
			internal T _obj;
			private readonly List<string> _propertyNames;
			/// <summary>
			/// _filters receive the object and the changed property name, _filters2 only the
			/// object; every filter in each list must return true.
			/// </summary>
			private readonly List<Func<T, string, bool>> _filters = new List<Func<T, string, bool>>();
			private readonly List<Func<T, bool>> _filters2 = new List<Func<T, bool>>();
			/// <summary>
			/// Stays null until Trace is first called.
			/// </summary>
			private List<Action<T, string>> _logs;

			public IfChangedResult(T obj, List<string> propertyNames)
			{
				if (propertyNames == null) throw new ArgumentNullException(nameof(propertyNames));
				_obj = obj;
				_propertyNames = propertyNames;
			}

			public IDisposable Do(Action handler)
			{
				return DoInternal(x => handler());
			}

			public IDisposable Do(Action<T> handler)
			{
				return DoInternal(handler);
			}

			public IDisposable DoTask(Func<Task> handler)
			{
				// The Task returned by handler is discarded: the handler runs synchronously up to
				// its first await, and its exceptions are not observed.
				return DoInternal(x => handler());
			}

			public IDisposable DoTaskInBackground(Func<Task> handler)
			{
				// Starts the handler on the thread pool and returns without waiting for it.
				return DoInternal(x => Task.Run(handler));
			}


			private IDisposable DoInternal(Action<T> handler)
			{
				// _logs is passed as it is now: if Trace has not been called yet, a later Trace
				// creates a new list that this subscription never sees.
				return new IfChangedSubscription<T>(handler, _obj, _propertyNames, _filters, _filters2, _logs);
			}

			public IIfChangedResult<T> Or<TProperty>(Expression<Func<T, TProperty>> property)
			{
				var expression = property.Body as MemberExpression;
				if (expression == null) throw new ArgumentException("property must be a MemberExpression");
				var propertyName = expression.Member.Name;
				_propertyNames.Add(propertyName);
				return this;
			}

			public IIfChangedResult<T> If(Func<T, string, bool> filter)
			{
				_filters.Add(filter);
				return this;
			}

			public IIfChangedResult<T> If(Func<T, bool> filter)
			{
				_filters2.Add(filter);
				return this;
			}

			public IIfChangedResult<T> Trace(Action<T, string> log)
			{
				_logs = _logs ?? new List<Action<T, string>>();
				_logs?.Add(log);
				return this;
			}
		}

		public interface IIfChangedResult<T> where T : INotifyPropertyChanged
		{
			IDisposable Do(Action handler);
			IDisposable DoTask(Func<Task> handler);
			IDisposable DoTaskInBackground(Func<Task> handler);
			IDisposable Do(Action<T> handler);
			IIfChangedResult<T> Or<TProperty>(Expression<Func<T, TProperty>> property);
			IIfChangedResult<T> If(Func<T, string, bool> filter);
			IIfChangedResult<T> If(Func<T, bool> filter);
			IIfChangedResult<T> Trace(Action<T, string> log);
		}

		[DebuggerStepThrough]
		private class IfChangedSubscription<T> : IDisposable where T : class, INotifyPropertyChanged
		{
			private Action<T> handler;
			private readonly List<string> _propertyNames;
			private readonly List<Func<T, string, bool>> _filters;
			private readonly List<Func<T, bool>> _filters2;
			private readonly List<Action<T, string>> _logs;
			/// <summary>
			/// Held weakly so the subscription does not keep the source alive; the source's event
			/// still keeps the subscription alive for as long as the source lives.
			/// </summary>
			private readonly WeakReference<T> _obj;

			public IfChangedSubscription(Action<T> handler, T obj, List<string> propertyNames, List<Func<T, string, bool>> filters, List<Func<T, bool>> filters2, List<Action<T, string>> logs)
			{
				this.handler = handler;
				_propertyNames = propertyNames;
				_filters = filters;
				_filters2 = filters2;
				_logs = logs;
				_obj = new WeakReference<T>(obj);

				obj.PropertyChanged += _obj_PropertyChanged;
			}

			private void _obj_PropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				Handle(e.PropertyName);
			}

			public void Dispose()
			{
				// If the source has already been collected, there is no handler left to detach.
				if (_obj.TryGetTarget(out var obj))
					obj.PropertyChanged -= _obj_PropertyChanged;
				handler = null;
			}

			internal void Handle(string propName)
			{
				if (_obj.TryGetTarget(out var obj) == false) return;

				// A null or empty property name, meaning that all properties changed, matches only
				// if it was itself added to the list.
				if (_propertyNames.Contains(propName))
				{
					// With no filters, the handler runs without the Trace loggers; loggers run
					// only after at least one filter has passed.
					if (_filters.Count == 0 && _filters2.Count == 0)
					{
						handler(obj);
						return;
					}

					// Each list counts only when it is non-empty, and both must pass: one If((o,
					// p) => false) blocks the handler whatever _filters2 says.
					if (_filters.Count > 0 && _filters.TrueForAll(func => func(obj, propName)) || _filters.Count == 0)
						if (_filters2.Count > 0 && _filters2.TrueForAll(func => func(obj)) || _filters2.Count == 0)
						{
							_logs?.ForEach(action => action(obj, propName));
							handler(obj);
						}
				}
			}
		}
	}
}
