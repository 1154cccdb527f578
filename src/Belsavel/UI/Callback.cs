/*
 * Delegate type for callbacks that take no arguments and return nothing.
 */
namespace Belsavel.UI
{
	public delegate void Callback();
}
