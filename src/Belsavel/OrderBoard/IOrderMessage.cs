/*
 * Lets message types expose an underlying OrderMessage.
 */
namespace Belsavel.OrderBoard
{
	public interface IOrderMessage
	{
		OrderMessage BaseOrder { get; }
	}
}
