/*
 * Empty marker base, so one Subscribe call accepts every kind of view-event subscriber.
 */
namespace Belsavel.UI
{
	public interface IViewEventSubscriber
	{
	}
}
