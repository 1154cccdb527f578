/*
 * Contract for a collectable object tied to a DooberController, with visibility, collection delay
 * and highlight.
 */
namespace Belsavel.CellBoard
{
	public interface IDoober
	{
		DooberController Controller { get; set; }
		float CollectionDelay { get; set; }
		bool IsVisible { get; set; }

		void OnCollect();
		void Clear();
		void Highlight(bool highlight);
	}
}
