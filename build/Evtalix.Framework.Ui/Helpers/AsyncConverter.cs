using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Data;

namespace Evtalix.Framework.Ui.Helpers
{
	/// <summary>
	/// <see cref="IValueConverter" /> which asynchronously converts a value.
	/// </summary>
	public abstract class AsyncConverter : IValueConverter
	{
		#region Methods

		/// <summary>
		/// Asynchronously converts a value.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		public abstract Task<object> ConvertAsync(object value, Type targetType, object parameter, CultureInfo culture);

		/// <summary>
		/// Asynchronously converts a value.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The binding receives an AsyncTask, not the converted value. The view has to bind to
			// its AsyncValue, which stays null until the task finishes.
			return new AsyncTask(() => ConvertAsync(value, targetType, parameter, culture));
		}

		/// <inheritdoc />
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// This converter is one-way only.
			throw new NotSupportedException();
		}

		#endregion

		#region Classes

		/// <summary>
		/// <see cref="INotifyPropertyChanged" /> which notifies when an asynchronous operation has completed.
		/// </summary>
		public class AsyncTask : INotifyPropertyChanged
		{
			#region Fields

			private object _asyncValue;

			#endregion

			#region Constructors

			/// <summary>
			///     Creates a new instance of <see cref="AsyncTask" />, which encapsulates an asynchronous value.
			/// </summary>
			/// <param name="valueFunc">A function returning the value.</param>
			public AsyncTask(Func<Task<object>> valueFunc)
			{
				// Loading starts as soon as the wrapper is constructed, and nothing awaits it.
				LoadValue(valueFunc);
			}

			#endregion

			#region Methods

			private async void LoadValue(Func<Task<object>> valueFunc)
			{
				// Task.Run moves even synchronous work in ConvertAsync off the UI thread. The rest
				// of the method resumes on the captured context.
				try
				{
					AsyncValue = await Task.Run(valueFunc);
				}
				catch (Exception)
				{
					// A failed conversion leaves AsyncValue null.
				}
				// This raises the notification again regardless of the setter, so a null result
				// still tells the binding that loading has finished.
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs(nameof(AsyncValue)));
				}
			}

			/// <summary>
			///     Raises the <see cref="PropertyChanged" /> event.
			/// </summary>
			/// <param name="eventArgs">The event arguments.</param>
			protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
			{
				var handler = PropertyChanged;
				if (handler != null)
				{
					handler(this, eventArgs);
				}
			}

			#region Implementation of INotifyPropertyChanged

			/// <summary>
			///     Occurs when a property value changes.
			/// </summary>
			public event PropertyChangedEventHandler PropertyChanged;

			/// <summary>
			/// Gets or sets value which was obtained asynchronously.
			/// </summary>
			[PropertyChanged.DoNotNotify]
			public object AsyncValue
			{
				get { return _asyncValue; }
				set
				{
					if (Equals(_asyncValue, value))
					{
						return;
					}

					_asyncValue = value;
					OnPropertyChanged(new PropertyChangedEventArgs(nameof(AsyncValue)));
				}
			}

			#endregion

			#endregion
		}

		#endregion
	}
}
