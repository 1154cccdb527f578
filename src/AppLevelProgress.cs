/*
 * Game-context model type over AppUserInfoMessage that declares no members of its own.
 */
namespace Belsavel.Game
{
	using Belsavel.Core.Context;
    using Belsavel.Core;
	
	public class AppLevelProgress : GameContextModel<AppUserInfoMessage,AppLevelProgress>
	{
	}
}
