/*
 * Plain holder of an unsigned type code and a tip string that defaults to empty.
 */
namespace AFEngine
{
	public class UnusualTipParam
	{
		public uint Type;
		public string Tips = string.Empty;
	}
}
