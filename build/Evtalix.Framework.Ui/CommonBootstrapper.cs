/*
 * Configures a Caliburn.Micro bootstrapper for a WPF application that uses DevExpress controls. It
 * installs global handlers that log unhandled exceptions, replaces Caliburn's action-convention
 * binder, and reroutes action invocation through its own dispatcher. The static constructor runs
 * once and prepares the shared loggers, the convention delegate and the exception handlers. The
 * instance constructor then swaps Caliburn's static hooks before calling Initialize. InvokeAction
 * and InvokeContentElementAction follow one pattern: resolve the parameters, run the method as a
 * coroutine or on a background task, turn the result into an IResult enumerator, and report
 * failures to the view model's Notificator while BusyWatcher tickets mark the work as busy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using Autofac;
using Caliburn.Micro;
using Caliburn.Micro.DevExpress;
using DevExpress.Xpf.Core;
using FrameworkContentElement = Caliburn.Micro.FrameworkContentElement;
using NLog;
using Application = System.Windows.Application;
using CoroutineExecutionContext = Caliburn.Micro.FrameworkContentElement.CoroutineExecutionContext;
using DataTemplate = System.Windows.DataTemplate;


namespace Evtalix.Framework.Ui
{
	public abstract class CommonBootstrapper : BootstrapperBase, IDisposable
	{
		#region ShadowVariables
		/// <summary>
		/// Methods declared on ViewModelBase. A method in this set that has no matching element is
		/// skipped without a log line, so base-class members do not flood the log.
		/// </summary>
		private static readonly MethodInfo[] _viewModelBaseMethodInfos;
		/// <summary>
		/// Replacement for ViewModelBinder.BindActions: each public method of the view model is
		/// attached to the named element with the same name, and the elements left unmatched are
		/// returned.
		/// </summary>
		public static readonly Func<IEnumerable<System.Windows.FrameworkElement>, Type, IEnumerable<System.Windows.FrameworkElement>> BindActions;
		private static readonly NLog.Logger _logger;
		private static readonly NLog.Logger ViewModelBinderLog;
		#endregion

		#region Ctor

		static CommonBootstrapper()
		{
			_logger = NLog.LogManager.GetCurrentClassLogger();
			// The lambda reads _viewModelBaseMethodInfos and ViewModelBinderLog, which are
			// assigned further down. This works because the lambda only runs later, when Caliburn
			// binds a view, after the static constructor has finished.
			BindActions = ((namedElements, viewModelType) => 
			{
				var methods = viewModelType.GetMethods();
				var elements = namedElements.ToList();

				foreach (var method in methods)
				{
					var element = BindingScope.FindName(elements, method.Name);

					if (element == null)
					{
						if(!_viewModelBaseMethodInfos.Contains(method))
							ViewModelBinderLog.Info("Action Convention Not Applied: No actionable element for {0}.", method.Name);
						continue;
					}

					// Removing the match keeps a second method from attaching to the same element
					// and keeps the element out of the returned list.
					elements.Remove(element);

					var name = method.Name;
					var parameterInfos = method.GetParameters();

					// Builds the message text that Caliburn parses. For Save(string eventArgs, int
					// id), "$eventargs" is a special value, so name grows to
					// "Save($eventargs,id,"; trimming the trailing comma and closing gives
					// "Save($eventargs,id)". A method without parameters stays as the bare name.
					if (parameterInfos.Length > 0)
					{
						name += "(";

						foreach (var parameterInfo in parameterInfos)
						{
							var parameterName = parameterInfo.Name;
							var candidate = "$" + parameterName.ToLower();
							if (MessageBinder.SpecialValues.ContainsKey(candidate))
							{
								parameterName = candidate;
							}

							name = name + parameterName + ",";
						}

						name = name.Remove(name.Length - 1, 1);

						name += ")";
					}

					ViewModelBinderLog.Info("Action Convention Applied: Action {0} on element {1}.", method.Name, name);

					Message.SetAttach(element, name);
				}

				return elements;
			});

			_viewModelBaseMethodInfos = typeof(ViewModelBase).GetMethods();
			ViewModelBinderLog = NLog.LogManager.GetLogger(typeof (ViewModelBinder).FullName);
			// Hooking the handlers touches Application.Current, so the first use of this class
			// needs a running WPF Application.
			ExecuteExtensions.DoWithTiming(_logger, HandleUnobservedExceptions, ".cctor");
		}

		/// <summary>
		/// Registers handlers on the WinForms thread, the AppDomain, the WPF dispatcher and the
		/// task scheduler. Each handler walks InnerException down to the innermost exception before
		/// logging it.
		/// </summary>
		private static void HandleUnobservedExceptions()
		{
			System.Windows.Forms.Application.ThreadException += (sender, args) =>
				{
					var exception = args.Exception;
					if (exception != null)
					{
						while (exception.InnerException != null)
						{
							exception = exception.InnerException;
						}
						_logger.Error(exception, "Unobserved ThreadException exception handled");
					}
					else
					{
						_logger.Error(args.Exception, "Unobserved Application.ThreadException handled. Object: {0}");
					}

					ReportABugListener.ShowReportBugWindow(args.Exception);
				};

			AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
			{
				var exception = args.ExceptionObject as Exception;
				if (exception != null)
				{
					while (exception.InnerException != null)
					{
						exception = exception.InnerException;
					}
					_logger.Error(exception, "Unobserved AppDomain exception handled");
				}
				else
				{
					_logger.Error("Unobserved AppDomain.UnhandledException handled. Object: {0}", args.ExceptionObject);
				}

				ReportABugListener.ShowReportBugWindow(args.ExceptionObject as Exception);
			};

			// Captured by the dispatcher handler and kept across its calls; it holds the message
			// of the last dispatcher exception seen.
			string _lastDispactherExceptionMessage = "";
			Application.Current.Dispatcher.UnhandledException += (sender, args) =>
				{
					// When the same message arrives twice in a row, the second one only gets a
					// warning and is marked handled, so an exception that re-raises on every
					// dispatch does not fill the log with errors. Both branches set Handled, so
					// the application keeps running.
					if (args.Exception?.Message == _lastDispactherExceptionMessage)
					{
						args.Handled = true;
						_logger.Warn(args.Exception,
							"Cyclic Dispatcher.CurrentDispatcher exception handled.");
					}
					else
					{
						_lastDispactherExceptionMessage = args.Exception?.Message;
						var exception = args.Exception;
						if (exception != null)
						{
							while (exception.InnerException != null)
							{
								exception = exception.InnerException;
							}
							_logger.Error(exception, "Unobserved Dispatcher.CurrentDispatcher exception handled");
						}
						else
						{
							_logger.Error("Unobserved Dispatcher.CurrentDispatcher.UnhandledException handled. Exception is null");
						}
						
						args.Handled = true;
					}
				};

			// Acts only on exceptions that the dispatcher handler above left unhandled.
			Application.Current.DispatcherUnhandledException += (sender, args) =>
				{
					if (!args.Handled)
					{
						args.Handled = true;
						var exception = args.Exception;
						while (exception.InnerException != null)
						{
							exception = exception.InnerException;
						}

						_logger.Error(exception, "Unobserved Dispatcher exception handled");
					}
				};

			// SetObserved keeps an unobserved task exception from escalating; exceptions that were
			// already observed are logged at debug level only.
			System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (sender, e) =>
				{
					if (!e.Observed)
					{
						e.SetObserved();
						Exception exception = e.Exception;
						while (exception.InnerException != null)
						{
							exception = exception.InnerException;
						}
						_logger.Error(exception, "Unobserved Task exception handled");
					}
					else
					{
						_logger.Debug(e.Exception, "Observed Task exception occurred.");
					}
				};
		}

		public CommonBootstrapper(bool useApplication = true)
			: base(useApplication)
		{
			ThemeManager.EnableDefaultThemeLoading = false;
			ThemeManager.ApplicationThemeName = "Office2013";

			// Disables Caliburn's conventions by default and, where they do run, installs the
			// BindActions delegate defined above.
			ViewModelBinder.ApplyConventionsByDefault = false;
			ActionMessage.ThrowsExceptions = false;
			ViewModelBinder.BindActions = BindActions;
			// The previous delegate is captured before it is replaced and is passed on to
			// InvokeAction.
			var originalInvokeAction = ActionMessage.InvokeAction;
			ActionMessage.InvokeAction = context => InvokeAction(context, originalInvokeAction);

			var originalApplyAvailabilityEffect = ActionMessage.ApplyAvailabilityEffect;
			ActionMessage.ApplyAvailabilityEffect =
				delegate(ActionExecutionContext context)
				{
					// Without a source element there is nothing to enable or disable, so the
					// effect reports false instead of calling the original.
					return context.Source == null ? false : originalApplyAvailabilityEffect(context);
				};


			var originalInvokeAction2 = FrameworkContentElement.ActionMessage.InvokeAction;
			FrameworkContentElement.ActionMessage.InvokeAction = context => InvokeContentElementAction(context, originalInvokeAction2);

			DXConventions.Install();

			// Every hook is replaced before Initialize starts the Caliburn runtime, so the first
			// bound view already uses them.
			ExecuteExtensions.DoWithTiming(_logger, Initialize, ".ctor");
		}

		#endregion

		protected override void PrepareApplication()
		{
			_logger.DoWithTiming(base.PrepareApplication, "PrepareApplication");
		}

		protected override void StartRuntime()
		{
			_logger.DoWithTiming(base.StartRuntime, "StartRuntime");
		}

		protected override void Configure()
		{
			_logger.DoWithTiming(base.Configure, "Configure");
		}

		protected override void OnStartup(object sender, StartupEventArgs e)
		{
			// WPF bindings format dates and numbers with the element's Language, which otherwise
			// defaults to en-US. Overriding the default metadata makes every element use the
			// current culture. OverrideMetadata may be called only once per type, so OnStartup
			// must not run twice in one process.
			ThemeManager.ApplicationThemeName = "Office2013";
			System.Windows.FrameworkElement.LanguageProperty.OverrideMetadata(typeof (System.Windows.FrameworkElement),
				new FrameworkPropertyMetadata(
					XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));

			base.OnStartup(sender, e);
		}

		/// <summary>
		/// Completion callback for content-element coroutines. A coroutine error goes to the
		/// notificator, or to a warning log when the target has none; completions without an error
		/// do nothing.
		/// </summary>
		private static void CourouteCompleted(FrameworkContentElement.ActionExecutionContext context, Notificator notificator, ResultCompletionEventArgs args)
		{
			if (args.Error != null)
			{
				if (notificator != null) notificator.AddException(args.Error);
				else _logger.Warn(args.Error, $"CourouteCompleted: Can't find Notificator from {context} context.");
			}
		}

		/// <summary>
		/// Replacement for ActionMessage.InvokeAction. The outer busy ticket is released in finally
		/// as soon as dispatch returns. For non-coroutine methods a second ticket stays open until
		/// the background task completes, so the view model stays busy for the real work. If the
		/// target is not an IViewModelBase, the null-conditional calls turn notification and busy
		/// tracking into no-ops, and caught exceptions are dropped.
		/// </summary>
		public static void InvokeAction(ActionExecutionContext context, Action<ActionExecutionContext> originalAction)
		{
			var viewModel = context.Target as IViewModelBase;
			var notificator = viewModel?.Notificator;
			var busyWatcher = viewModel?.BusyWatcher;
			var busyTicket = busyWatcher?.GetTicket();
			try
			{
				// Clears earlier messages so the notificator shows only this action's errors.
				notificator?.Clear();

				var values = MessageBinder.DetermineParameters(context, context.Method.GetParameters());

				var returnType = context.Method.ReturnType;
				// A plain Task, or a generic type that IsSubclassOfRawGeneric relates to Task<>,
				// counts as awaitable. A return type assignable to IResult, IEnumerable<IResult>
				// or IEnumerator<IResult> counts as a coroutine, and the coroutine test is checked
				// first below.
				var isAwaitedTask = returnType == typeof(Task) || (returnType.IsGenericType && returnType.IsSubclassOfRawGeneric(typeof(Task<>)));
				var isCoroutine = typeof(IResult).IsAssignableFrom(returnType) || typeof(IEnumerable<IResult>).IsAssignableFrom(returnType) || typeof(IEnumerator<IResult>).IsAssignableFrom(returnType);

				_logger.Trace(context.Method.Name + " invoke.");

				EvtalixApplication.Telemetry.TrackActionInvoke(context.Target?.GetType().Name + "." + context.Method.Name + "()");

				var busyTicket2 = isCoroutine ? null : busyWatcher?.GetTicket();	
				// Coroutines are invoked synchronously here so that Caliburn can drive them.
				// Task-returning methods start on the thread pool through Task.Run, which unwraps
				// the returned task. Other methods run via StartNew, where an exception is
				// reported and then rethrown so the task faults.
				object result = isCoroutine ? context.Method.Invoke(context.Target, values) : isAwaitedTask
					? Task.Run(() => (Task)context.Method.Invoke(context.Target, values))
					: Task.Factory.StartNew(() => 
					{
						try
						{
							return context.Method.Invoke(context.Target, values);
						}
						catch (Exception ex)
						{
							notificator?.AddException(ex);
							throw;
						}
					});

				var task = result as Task;
				if (task != null)
				{
					// The first continuation reports the AggregateException only on failure. The
					// second has no options, so busyTicket2 is released whether the work
					// succeeded, failed or the first continuation was skipped. AsResult wraps the
					// final task as an IResult for the coroutine machinery.
					task = task.ContinueWith(x => notificator?.AddException(x.Exception), TaskContinuationOptions.OnlyOnFaulted);
					task = task.ContinueWith(_ => busyTicket2?.Dispose());
					result = task.AsResult();
				}

				// These three casts feed one another: a single IResult becomes a one-item array,
				// and any IEnumerable becomes its enumerator. That way every coroutine or wrapped
				// task reaches BeginExecute as an IEnumerator<IResult>, and any other result is
				// not executed.
				var enumResult = result as IResult;
				if (enumResult != null)
				{
					result = new[] { enumResult };
				}

				var enumerable = result as System.Collections.Generic.IEnumerable<IResult>;
				if (enumerable != null)
				{
					result = enumerable.GetEnumerator();
				}

				var enumerator = result as System.Collections.Generic.IEnumerator<IResult>;
				if (enumerator != null)
				{
					// Source, View and Target are copied so that results inside the coroutine can
					// reach the element, its view and the view model. Coroutine errors go to the
					// notificator, or to a warning log when there is none.
					Caliburn.Micro.Coroutine.BeginExecute(enumerator, new Caliburn.Micro.CoroutineExecutionContext
					{
						Source = context.Source,
						View = context.View,
						Target = context.Target
					}, (sender, args) =>
					{
						if (args.Error != null)
						{
							if (notificator != null) notificator.AddException(args.Error);
							else _logger.Warn(args.Error, $"CourouteCompleted: Can't find Notificator from {context} context.");
						}
					});
				}
			}
			catch (Exception ex)
			{
				notificator?.AddException(ex);
			}
			finally
			{
				busyTicket?.Dispose();
			}
		}

		/// <summary>
		/// Same flow as InvokeAction, but for Caliburn's FrameworkContentElement action types.
		/// There is no second busy ticket; instead the task continuation releases the outer ticket
		/// after the background work. An exception from a synchronous method reaches the
		/// notificator only through that continuation.
		/// </summary>
		public static void InvokeContentElementAction(FrameworkContentElement.ActionExecutionContext context, Action<FrameworkContentElement.ActionExecutionContext> originalAction)
		{
			var viewModel = context.Target as IViewModelBase;
			var notificator = viewModel?.Notificator;
			var busyWatcher = viewModel?.BusyWatcher;
			var busyTicket = busyWatcher?.GetTicket();
			try
			{
				notificator?.Clear();

				var values = FrameworkContentElement.MessageBinder.DetermineParameters(context, context.Method.GetParameters());

				var returnType = context.Method.ReturnType;
				var isAwaitedTask = returnType == typeof(Task) || (returnType.IsGenericType && returnType.IsSubclassOfRawGeneric(typeof(Task<>)));
				var isCoroutine = typeof(FrameworkContentElement.IResult).IsAssignableFrom(returnType) || typeof(IEnumerable<FrameworkContentElement.IResult>).IsAssignableFrom(returnType) || typeof(IEnumerator<FrameworkContentElement.IResult>).IsAssignableFrom(returnType);

				_logger.Trace(context.Method.Name + " invoke.");

				EvtalixApplication.Telemetry.TrackActionInvoke(context.Target?.GetType().Name + "." + context.Method.Name + "()");

				object result = isCoroutine ? context.Method.Invoke(context.Target, values) : isAwaitedTask
					? Task.Run(() => (Task)context.Method.Invoke(context.Target, values))
					: Task.Factory.StartNew(() => context.Method.Invoke(context.Target, values));

				var task = result as Task;
				if (task != null)
				{
					task = task.ContinueWith(x => notificator?.AddException(x.Exception), TaskContinuationOptions.OnlyOnFaulted);
					task = task.ContinueWith(_ => busyTicket?.Dispose());
					result = task.AsResult();
				}

				var enumResult = result as FrameworkContentElement.IResult;
				if (enumResult != null)
				{
					result = new[] { enumResult };
				}

				var enumerable = result as System.Collections.Generic.IEnumerable<FrameworkContentElement.IResult>;
				if (enumerable != null)
				{
					result = enumerable.GetEnumerator();
				}

				var enumerator = result as System.Collections.Generic.IEnumerator<FrameworkContentElement.IResult>;
				if (enumerator != null)
				{
					// Coroutine completion is routed through CourouteCompleted.
					Caliburn.Micro.FrameworkContentElement.Coroutine.BeginExecute(enumerator, new CoroutineExecutionContext
					{
						Source = context.Source,
						View = context.View,
						Target = context.Target
					}, (sender, args) => CourouteCompleted(context, notificator, args));
				}
			}
			catch (Exception ex)
			{
				notificator?.AddException(ex);
			}
			finally
			{
				busyTicket?.Dispose();
			}
		}

		/// <summary>
		/// Returns no assemblies, so Caliburn's AssemblySource starts empty unless a derived class
		/// overrides this.
		/// </summary>
		protected override IEnumerable<Assembly> SelectAssemblies()
		{
			return new Assembly[] { };
		}

		/// <summary>
		/// Restores Caliburn's default platform provider.
		/// </summary>
		public void Dispose()
		{
			PlatformProvider.Current = new DefaultPlatformProvider();
		}
	}
}
