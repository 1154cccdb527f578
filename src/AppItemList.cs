/*
 * Concrete item-list type binding AppItemMessage entries to the shared BaseItemList base.
 */
namespace Belsavel.Game
{
    using System.Xml.Serialization;
	using Belsavel.Core.Context;
	using Belsavel.Items;
	
	public class AppItemList: BaseItemList<AppItemMessage,AppItemList>
	{	
	}
}
