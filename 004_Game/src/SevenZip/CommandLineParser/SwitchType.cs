/*
 * Five switch kinds numbered 0 to 4 in listed order, with Simple as 0 and therefore the default
 * value.
 */
namespace SevenZip.CommandLineParser
{
	public enum SwitchType
	{
		Simple,
		PostMinus,
		LimitedPostString,
		UnLimitedPostString,
		PostChar
	}
}
