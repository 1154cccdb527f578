/*
 * Reports a single integer error code.
 */
namespace Belsavel.ErrorHandling
{
	public interface IErrorTracker
	{
		int ErrorCode();
	}
}
