/*
 * Receives selection and deselection notifications and reports whether it is active.
 */
namespace Belsavel.InputHandling
{
	public interface ISelectionSubscriber
	{
		void OnManagedSelection();
		void OnManagedDeselection();
		bool IsActive();
	}
}
