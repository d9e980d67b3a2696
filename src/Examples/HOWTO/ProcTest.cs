/*
 * Returns the input with a fixed label in front; a null input gives just the label.
 */
namespace HOWTO
{
	public class ProcTest
	{
		public static string EchoString( string input )
		{
			return "Echo: " + input;
		}
	}
}
