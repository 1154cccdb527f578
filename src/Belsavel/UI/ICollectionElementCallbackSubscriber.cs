/*
 * CollectionView calls setup after an element loads and cleanup before destroying its holder.
 */
namespace Belsavel.UI
{
	public interface ICollectionElementCallbackSubscriber
	{
		void OnSetupElement( ICollectionViewElement element );

		void OnCleanupElement( ICollectionViewElement element );
	}
}
