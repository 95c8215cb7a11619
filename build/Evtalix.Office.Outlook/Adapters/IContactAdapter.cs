/*
 * Editable contact contract on the common entity adapter, adding picture handling where a picture
 * or business-card logo is taken from a file name.
 */
using System;
using System.ComponentModel;
using Evtalix.Model.Adapters;

namespace Evtalix.Office.Outlook.Adapters
{
	public interface IContactAdapter : IEntityAdapter, INotifyPropertyChanged, IDisposable
	{
		string Name { get; set; }
		string CustomerName { get; set; }
		string RoleName { get; set; }
		string EMail { get; set; }
		int UserId { get; set; }

		void AddPicture(string fileName);
		void AddBusinessCardLogoPicture(string fileName);
		void RemovePicture();
		bool HasPicture { get; }
	}
}
