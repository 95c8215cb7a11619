/*
 * Picks and applies the UI culture from the stored "Localize" common settings. A caller may pass a
 * candidate culture. If that culture matches the language the setting allows, the candidate is
 * used. Otherwise the setting's own culture name is used. Handle runs the same path with no
 * candidate when AppLocalizing arrives through the event aggregator. Every failure is logged and
 * rethrown to the caller.
 */
using System.Globalization;
using System.Threading;
using Evtalix.Framework;
using Evtalix.Framework.Events;
using Evtalix.Framework.Settings;
using Caliburn.Micro;
using NLog;

namespace Evtalix.Office.Common
{
	/// <summary>
	/// Shared library implementation of the Localization module.
	/// </summary>
	public class LocalizingModule : IHandle<AppLocalizing>
	{
		#region Private fields

		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		private readonly ISettingsProvider _settingsProvider;

		#endregion

		#region Constructor

		/// <summary>
		/// Module class constructor.
		/// </summary>
		/// <param name="settingsProvider"></param>
		public LocalizingModule(ISettingsProvider settingsProvider)
		{
			_settingsProvider = settingsProvider;
		}

		#endregion

		#region Handle methods

		/// <summary>
		/// Handles the <see cref="AppLocalizing"/> event.
		/// </summary>
		/// <param name="message">The event data.</param>
		public void Handle(AppLocalizing message)
		{
			Localize(_settingsProvider);
		}

		#endregion

		#region Public methods

		public static void Localize(ISettingsProvider settingsProvider, CultureInfo currentCultureInfo = null)
		{
			try
			{
				var settings = settingsProvider.LoadSettings<CommonSettings>("Localize");

				// With no candidate culture, the switch is skipped and the stored name is applied
				// as is. Setting values not listed in the switch also fall through to that path.
				if (currentCultureInfo != null)
				{
					switch (settings.Localization)
					{
						// A plain "en" setting accepts a candidate whose name starts with any of
						// the listed prefixes. For example, the setting "en" with the candidate
						// "de-AT" applies "de-AT". The setting "de-DE" with the candidate "fr-FR"
						// breaks out of the switch and applies "de-DE".
						case "en":
							if (currentCultureInfo.Name.StartsWith("en")
								|| currentCultureInfo.Name.StartsWith("fr")
								|| currentCultureInfo.Name.StartsWith("ru")
								|| currentCultureInfo.Name.StartsWith("de")
								|| currentCultureInfo.Name.StartsWith("tr")
								|| currentCultureInfo.Name.StartsWith("ch")
							)
							{
								SetCulture(currentCultureInfo);
								return;
							}
							break;
						case "en-US":
							if (currentCultureInfo.Name.StartsWith("en"))
							{
								SetCulture(currentCultureInfo);
								return;
							}
							break;
						case "fr-FR":
							if (currentCultureInfo.Name.StartsWith("fr"))
							{
								SetCulture(currentCultureInfo);
								return;
							}
							break;
						case "ru-RU":
							if (currentCultureInfo.Name.StartsWith("ru"))
							{
								SetCulture(currentCultureInfo);
								return;
							}
							break;
						case "de-DE":
							if (currentCultureInfo.Name.StartsWith("de"))
							{
								SetCulture(currentCultureInfo);
								return;
							}
							break;
						case "tr-TR":
							if (currentCultureInfo.Name.StartsWith("tr"))
							{
								SetCulture(currentCultureInfo);
								return;
							}
							break;
						case "zh-CH":
							if (currentCultureInfo.Name.StartsWith("ch"))
							{
								SetCulture(currentCultureInfo);
								return;
							}
							break;
						case "es-ES":
							if (currentCultureInfo.Name.StartsWith("es"))
							{
								SetCulture(currentCultureInfo);
								return;
							}
							break;
					}
				}

				// new CultureInfo throws on a null name or an unknown culture name. The catch
				// block below logs that and rethrows it.
				SetCulture(settings.Localization);
			}
			catch (System.Exception e)
			{
				_logger.Error(e);
				// Rethrowing with a bare throw keeps the original stack trace for the caller.
				throw;
			}
		}

		public static void SetCulture(CultureInfo culture)
		{
			_logger.Trace("Localized to " + culture.Name);
			// Only the UI culture is changed, so number and date formatting stay as they were. The
			// second assignment gives threads created later the same UI culture.
			Thread.CurrentThread.CurrentUICulture = culture;
			CultureInfo.DefaultThreadCurrentUICulture = culture;
		}

		#endregion

		#region Private functions

		protected static void SetCulture(string name)
		{
			SetCulture(new CultureInfo(name));
		}


		#endregion
	}
}
