/*
 * Receiver for console output, handed one string line at a time.
 */
namespace Utils.Console
{
	public interface IPorcelainConsoleReceiver
	{
		void PrintLine(string line);
	}
}
