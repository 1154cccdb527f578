/*
 * Defines a callback type that takes no arguments and returns nothing.
 */
namespace Belsavel.UI
{
	public delegate void StateEventCallback();
}
