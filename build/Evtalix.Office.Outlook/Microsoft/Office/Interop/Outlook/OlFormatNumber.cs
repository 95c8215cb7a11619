/*
 * Lists Outlook number display formats; only the first member has an explicit value, so the rest
 * count up from 1 to 9.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlFormatNumber")]
	public enum OlFormatNumber
	{
		olFormatNumberAllDigits = 1,
		olFormatNumberTruncated,
		olFormatNumber1Decimal,
		olFormatNumber2Decimal,
		olFormatNumberScientific,
		olFormatNumberComputer1,
		olFormatNumberComputer2,
		olFormatNumberComputer3,
		olFormatNumberRaw
	}
}
