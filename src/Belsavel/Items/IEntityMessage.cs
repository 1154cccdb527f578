/*
 * Contract for message types that expose their wrapped EntityMessage.
 */
namespace Belsavel.Items
{
	public interface IEntityMessage
	{
		EntityMessage BaseEntity { get; }
	}
}
