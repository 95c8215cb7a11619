/*
 * Base class for objects that raise PropertyChanged by property name, with IsNotifying to mute the
 * event. [SQLite.Ignore] keeps that flag out of tables when subclasses are stored.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Evtalix.Framework.Core.Annotations;

namespace Evtalix.Framework
{
	public partial class NotifyObjectBase : INotifyPropertyChanged
	{
		private bool _isNotifying;

		[DefaultValue(true)]
        [SQLite.Ignore]
		public bool IsNotifying
		{
			get => _isNotifying;
			set
			{
				// Turning notifications off raises nothing, since NotifyOfPropertyChange checks
				// the new value; turning them on raises the change for IsNotifying.
				if (_isNotifying == value) return;
				_isNotifying = value;
				NotifyOfPropertyChange(nameof(IsNotifying));
			}
		}

		public NotifyObjectBase()
		{
			// Set in code because [DefaultValue] alone would leave the field false.
			IsNotifying = true;
		}

		[NotifyPropertyChangedInvocator]
		public void NotifyOfPropertyChange([CallerMemberName] string propertyName = null)
		{
			if (!IsNotifying)
				return;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
