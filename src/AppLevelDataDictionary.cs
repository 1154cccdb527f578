/*
 * Typed indexer over the model's level-data dictionary, keyed by integer level id.
 */
namespace Belsavel.Game
{
	using Belsavel.Levels;
	using Belsavel.Core.Context;
    using Belsavel.Core;
	
	public class AppLevelDataDictionary : GameContextModel<LevelDataDictionaryMessage,AppLevelDataDictionary>
	{
		public AppLevelDataMessage this[int levelId]
        {
            get
            {
                object obj;
                // A missing id leaves obj null, so the getter returns null; a stored value of
                // another type makes the cast throw.
                Data.LevelDataDictionary.data.TryGetValue(levelId, out obj);
                return (AppLevelDataMessage) obj;
            }
            set
            {
                ExtensionMethods.Update<int,object>(Data.LevelDataDictionary.data, levelId, value);
            }
        }
	}
}
