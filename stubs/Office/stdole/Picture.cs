// Stand-in for the OLE automation picture types (stdole): the ribbon image callbacks return IPictureDisp and
// folder icons are passed as StdPicture; the project reads Handle (the picture's GDI handle).
namespace stdole
{
	public interface IPictureDisp
	{
		int Handle { get; }
	}

	public interface StdPicture : IPictureDisp { }
}
