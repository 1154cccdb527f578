/*
 * Builds a tile slot property from its type and protobuf message. It creates a named GameObject,
 * adds the matching component and loads a prefab by name onto the object. It then finds the
 * component and passes it the message through SetupWithMessage. For glass, trapped and wall, the
 * prefab-load callback calls the component's UpdateMaterialForCount. It returns null for unhandled
 * types and for glass whose count is zero.
 */
using UnityEngine;

using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
	public class TileSlotPropertyFactory
	{
		public TileSlotPropertyFactory ()
		{
		}

		/// <summary>
		/// For glass, msg is cast without a check. Any other message type throws
		/// InvalidCastException, and a null msg throws when count is read.
		/// </summary>
		public static TileSlotProperty TileSlotPropertyForProtobufMessage(TileSlotPropertyType type, ProtobufMessage msg)
		{
			GameObject go;
			TileSlotProperty property = null;
			switch( type )
			{
			case TileSlotPropertyType.DropTarget:
				go = new GameObject("Drop Target");
				go.AddComponent<TileSlotPropertyDropTarget>();
				PrefabLoader.InstantiateOnObject(go, "drop_target", null);
				break;
			case TileSlotPropertyType.Glass:
				TileSlotPropertyGlassMessage glassMessage = (TileSlotPropertyGlassMessage)msg;
				// Zero glass means no object is created and the caller receives null.
				if( glassMessage.count == 0 )
				{
					return null;
				}
				else
				{
					go = new GameObject("Glass");
					go.AddComponent<TileSlotPropertyGlass>();
					PrefabLoader.InstantiateOnObject(go, "glass", (GameObject loadedObject) => {
						TileSlotPropertyGlass property2 = go.GetComponent<TileSlotPropertyGlass>();
						property2.UpdateMaterialForCount();
					});
				}
				break;
			case TileSlotPropertyType.Trapped:
				go = new GameObject("Trapped");
				go.AddComponent<TileSlotPropertyTrapped>();
				PrefabLoader.InstantiateOnObject(go, "trapped", (GameObject loadedObject) => {
					TileSlotPropertyTrapped property2 = go.GetComponent<TileSlotPropertyTrapped>();
					property2.UpdateMaterialForCount();
				});
				break;
			// Both wall orientations share one component and prefab. The component reads its
			// orientation from message.type once it is set up.
			case TileSlotPropertyType.WallRight:
			case TileSlotPropertyType.WallTop:
				go = new GameObject("Wall");
				go.AddComponent<TileSlotPropertyWall>();
				PrefabLoader.InstantiateOnObject(go, "wall", (GameObject loadedObject) => {
					TileSlotPropertyWall property2 = go.GetComponent<TileSlotPropertyWall>();
					property2.UpdateMaterialForCount();
				});
				break;
			case TileSlotPropertyType.Chain:
				go = new GameObject("Chain");
				go.AddComponent<TileSlotPropertyChain>();
				PrefabLoader.InstantiateOnObject(go, "chain", null);
				break;
			default:
				return null;
			}

			// GetComponent with the base type finds whichever subclass component the chosen case
			// added.
			property = go.GetComponent<TileSlotProperty>();
			if( property != null )
			{
				property.SetupWithMessage(msg);
			}

			return property;
		}
	}
}
