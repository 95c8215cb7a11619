namespace Evtalix.Office.Outlook.Ui
{
	public enum BodyFormat
	{
		Unspecified,
		Plain,
		HTML,
		RichText
	}
}
