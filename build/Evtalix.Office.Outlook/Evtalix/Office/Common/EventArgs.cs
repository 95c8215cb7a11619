using System;

namespace Evtalix.Office.Common
{
	/// <summary>
	/// Базовый класс для аргументов событий.
	/// </summary>
	/// <typeparam name="T"> Тип значения для передачи.</typeparam>
	public class EventArgs<T> : EventArgs
	{
		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="value">Значение.</param>
		public EventArgs(T value)
		{
			// Value has a public setter, so any handler can replace what later handlers and the
			// raiser read.
			Value = value;
		}

		#region Public properties

		/// <summary>
		/// Возвращает или устанавливает значение.
		/// </summary>
		public T Value { get; set; }

		#endregion
	}

	/// <summary>
	/// Adds a Cancel flag, which starts false. A handler sets it to true to ask the raiser to stop
	/// the action.
	/// </summary>
	public class CancelEventArgs<T> : EventArgs<T>
	{
		public CancelEventArgs(T aValue)
			: base(aValue)
		{

		}

		/// <summary>
		/// Возвращает или задает значение, указывающее, требуется ли отмена события.
		/// </summary>
		public bool Cancel { get; set; }
	}

	/// <summary>
	/// Предоставляет данные перемещения для <see cref="CancelMoveEventArgs{T,TFrom,TTo}"/>.
	/// </summary>
	/// <typeparam name="T">Тип значения.</typeparam>
	/// <typeparam name="TFrom">Тип <see cref="CancelMoveEventArgs{T,TFrom,TTo}.From"/>.</typeparam>
	/// <typeparam name="TTo">Тип <see cref="CancelMoveEventArgs{T,TFrom,TTo}.To"/>.</typeparam>
	public class CancelMoveEventArgs<T, TFrom, TTo> : CancelEventArgs<T>
	{
		/// <summary>
		/// Возвращает или задает откуда перемещается.
		/// </summary>
		public TFrom From { get; set; }

		/// <summary>
		/// Возвращает или задает куда перемещается.
		/// </summary>
		public TTo To { get; set; }

		/// <summary>
		/// From and To are not set here; the raiser assigns them after construction, and both stay
		/// default until then.
		/// </summary>
		public CancelMoveEventArgs(T aValue)
			: base(aValue)
		{

		}
	}
}
