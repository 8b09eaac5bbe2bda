/*
 * Outcomes of an NSA authentication attempt, starting with Incomplete.
 */
namespace Nintendo
{
	public enum NsaResult
	{
		Incomplete,
		Success,
		NetworkCommunicationError,
		NsaNotAvailable,
		RetryRequired,
		ImplementationError,
		UnknownAuthenticationError
	}
}
