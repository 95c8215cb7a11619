// Stand-in for the Office core library (Microsoft.Office.Core): the command bar collection of an Outlook window
// and the base interfaces of the project's own CommandBar* copies (Evtalix.Office.Outlook). The bars themselves are the project's
// types (CommandBar, CommandBarControl...), so members that give a bar are typed dynamic here. This stand-in
// holds no bars and no Office images: a lookup, an Add or GetImageMso fails as Office does for an unknown name.
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
	public interface _IMsoDispObj { }

	public interface _IMsoOleAccDispObj : _IMsoDispObj { }

	/// <summary>The button a command bar click handler (the project's _CommandBarButtonEvents_ClickEventHandler) receives.</summary>
	public interface CommandBarButton : _IMsoOleAccDispObj { }

	public interface CommandBars : _IMsoDispObj, IEnumerable
	{
		dynamic ActiveMenuBar { get; }
		dynamic this[object Index] { get; }
		dynamic Add(object Name = null, object Position = null, object MenuBar = null, object Temporary = null);
		stdole.IPictureDisp GetImageMso(string idMso, int Width, int Height);
	}

	public class CommandBarsClass : CommandBars
	{
		public dynamic ActiveMenuBar => null;
		public dynamic this[object Index] => throw new COMException($"No command bar '{Index}'.");
		public dynamic Add(object Name = null, object Position = null, object MenuBar = null, object Temporary = null) => throw new COMException($"Command bar '{Name}' can't be added here.");
		public stdole.IPictureDisp GetImageMso(string idMso, int Width, int Height) => throw new COMException($"No image '{idMso}'.");
		public IEnumerator GetEnumerator() { yield break; }
	}
}
