using Belsavel;
using Belsavel.CellBoard;
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.MeshMerge;
using Belsavel.Currency;
using Belsavel.Events;
using Belsavel.InputHandling;
using Belsavel.Items;
using UnityEngine;

namespace Belsavel.CellBoard
{
	/// <summary>
	/// Represents a wall block on the Cell Board that houses the decorative items
	/// You can only place decorative items onto wall block.
	/// </summary>
	[RequireComponent(typeof(Collider))]
	public class WallDecoBlock : MonoBehaviour, IEditableGridItem, IEditableItem, IGridObject
	{
		public const string kLayerName = "WallDeco";
		private const float kWallOffsetMultiplier = -0.5f;
		private const string kFeatureName = "WallDecoBlock";

		//ItemId of the item being shown
		private int _itemId;

		//Size of the deco block
		private IntVector2 _size;

		//Size of the deco block in inverted dimensions
		private IntVector2 _invertedSize;

		//Data Source which will give us the all the wall blocks that are in the board
		private IWallDecoDataSource _dataSource;

		//Item Message that represents this wall deco block
		private CellBoardItemMessage _message;

		//Mesh Merger controller for this object
		private MeshMergeController _meshMergeController;

		//Wall that holds the Deco
		private WallBlock _wall;

		//Wall Decoration Message for the decoration
		private WallDecorationMessage _wallDecorationMessage;

		//Flag to mark if the item has been Removed from the board
		private bool _itemRemoved;

		#region public_properties

		/// <summary>
		/// Gets the ID of the Game Asset represented by this TileBlock
		/// </summary>
		/// <value>The asset identifier.</value>
		public int ItemId {
			get { return _itemId; }
		}

		/// <summary>
		/// Gets the wall block on which this deco resides
		/// </summary>
		/// <value>The wall on which the deco sits.</value>
		public WallBlock Wall {
			get { return _wall;}
		}

		/// <summary>
		/// Wall Decoration message that contains all the information that is needed to
		/// construct the Deco block. 
		/// </summary>
		public WallDecorationMessage WallDecorationMessage {
			get { return _wallDecorationMessage;}
		}

		#endregion

		#region Initialization
		/// <summary>
		/// Initializes the block with the item id, its wall decoration message and the data source.
		/// </summary>
		/// <param name="inItemId">Item id.</param>
		/// <param name="wallDecoMessage">Wall decoration message.</param>
		/// <param name="dataSource">Data source.</param>
		public void InitWithData(int inItemId, WallDecorationMessage wallDecoMessage, IWallDecoDataSource dataSource)
		{
			_itemId = inItemId;
			// If no item is found, the method returns before _message, _dataSource and
			// _wallDecorationMessage are set. Calls that use them need a found item.
			var itemMessage = CellBoardItemList.Instance.LoadById(_itemId);
			//If there is no item message in the Item list, default it to be 0
			if (itemMessage == null) {
				_size = IntVector2.Zero;
				_invertedSize = IntVector2.Zero;
				return;
			}

			_wallDecorationMessage = wallDecoMessage;
			_message = itemMessage.CellBoardItem;
			_dataSource = dataSource;

			// For example, item 42 gives the object name "Decoration 42".
			string itemName = string.Format("Decoration {0}", _itemId);
			//Initilize the size of the Block with the itemMessage.
			var item = CellBoardItemList.Instance.LoadById(_itemId);
			_size = item.CellBoardItem.Size;
			// The axes are swapped for the other wall orientation. A size of (2,1) gives an
			// inverted size of (1,2).
			_invertedSize = IntVector2.Of(_size.y, _size.x);
			gameObject.name = itemName;

			AttachBehaviours(itemMessage);
		}

		/// <summary>
		/// Goes through the array of behaviour script components and attaches the components to the
		/// GameObject.
		/// </summary>
		/// <param name="itemMessage">Item message.</param>
		private void AttachBehaviours(ICellBoardItemMessage itemMessage)
		{
			if (itemMessage.CellBoardItem.behaviours != null) {
				gameObject.GetOrAddComponentsFromStringArray(itemMessage.CellBoardItem.behaviours);
			}
		}

		#endregion

		#region Wall Methods

		/// <summary>
		/// Sets the wall on which this deco sits
		/// </summary>
		/// <param name="block">Block.</param>
		public void SetWall(WallBlock block)
		{
			_wall = block;
		}

		#endregion

		#region MonoBehavior_Component_Methods

		private void Awake()
		{
			// The GameObject itself is set as the listener for its own taps.
			var tappableObject = gameObject.GetOrAddComponent<TappableObject>();
			tappableObject.listener = gameObject;
			// May be null, because GetComponent does not add the component.
			_meshMergeController = gameObject.GetComponent<MeshMergeController>();
		}

		#endregion

		#region Item Position Commit and Update
		/// <summary>
		/// Commits the position of the item.
		/// </summary>
		public bool CommitPosition()
		{
			// Unity overloads ==, so a destroyed GameObject also compares equal to null.
			if (gameObject == null) {
				return false;
			}

			//Check if the WallDeco can be placed in the new position
			if (IsItemPlacementValid() && IsPlacedInWorld()) {
				//If the item is parented to a different Wall Block, then move the item into the parent block.
				WallBlock block = _dataSource.GetWallWithCoordinates(GridPosition, transform.rotation);
				// Moves only when both walls exist and differ, because MoveItem reads the old
				// wall's position and orientation.
				if (_wall != block && block != null && _wall != null) {
					MoveItem(block);
				}
				else if (_wall != null && _wall.transform != transform.parent) {
					// Same wall but not parented to it yet, so the deco is reattached without
					// sending a change event.
					_wall.AddDecoration(this);
				}
			}
			else if (IsPlacedInWorld()) {
				//If the item is in the World, then reset to its old position
				ResetPosition();
			}
			else { //If the object wasn't placed
				// Never placed, so there is no wall to reset to and the block is destroyed.
				DestroyBlock();
			}

			// True on every path except a missing GameObject, including the reset and destroy
			// cases.
			return true;
		}

		/// <summary>
		/// Resets the position of the Item.
		/// </summary>
		public void ResetPosition()
		{
			// _wall must be set. CommitPosition calls this only when IsPlacedInWorld is true.
			_wall.AddDecoration(this);
		}

		/// <summary>
		/// Moves the wall deco block to new wall
		/// </summary>
		/// <param name="newWall">New wall.</param>
		private void MoveItem(WallBlock newWall)
		{

			Vector3 oldWorldPosition = _wall.gameObject.transform.position;
			// Negative coordinates are clamped to 0 before conversion, so a wall at x = -0.4 maps
			// like one at 0.
			oldWorldPosition.x = oldWorldPosition.x < 0 ? (float)0 : (float)oldWorldPosition.x;
			oldWorldPosition.z = oldWorldPosition.z < 0 ? (float)0 : (float)oldWorldPosition.z;
			
			oldWorldPosition = CellBoardExtensions.ClientToServerVector(oldWorldPosition);
			// Mathf.RoundToInt rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
			var oldPositionVector = IntVector2.Of(Mathf.RoundToInt(oldWorldPosition.x),Mathf.RoundToInt(oldWorldPosition.z));


			Vector3 newWorldPosition = newWall.gameObject.transform.position;
			newWorldPosition.x = newWorldPosition.x < 0 ? (float)0 : (float)newWorldPosition.x;
			newWorldPosition.z = newWorldPosition.z < 0 ? (float)0 : (float)newWorldPosition.z;

			newWorldPosition = CellBoardExtensions.ClientToServerVector(newWorldPosition);
			var newPositionVector =  IntVector2.Of(Mathf.RoundToInt(newWorldPosition.x), Mathf.RoundToInt(newWorldPosition.z));			
			// Both positions and both orientations come from the walls, not from the deco's own
			// transform.
			IChangeEvent moveMessage = new MoveWallDecoChangeEventMessage(oldPositionVector, 
			                                                               newPositionVector, 
			                                                               _itemId, 
			                                                               _wall.Orientation, 
			                                                               newWall.Orientation);
			ChangeEventController.Instance.AddChangeEvent(moveMessage);

			// Added to the new wall only after the event has captured _wall as the old wall.
			newWall.AddDecoration(this);
		}

		/// <summary>
		/// Removes the actual block GameObject from the scene. Used only in places where
		/// the view is being transformed into insanely simpler form anc the logical presence do not matter.
		/// </summary>
		public void DestroyBlock()
		{
			// Unity defers Destroy to the end of the frame, so the object still exists for the
			// rest of this frame.
			Destroy(gameObject);
		}


		#endregion

		#region IEditableGridItem Implementation
		/// <summary>
		/// Gets the transform of the block.
		/// </summary>
		/// <value>The object transform.</value>
		public Transform ObjectTransform {
			get {return gameObject.transform;}
		}

		/// <summary>
		/// Returns whether this object can be stored or not.
		/// </summary>
		public bool CanStoreEditableItem()
		{
			// _message is set only when InitWithData found the item.
			return _message.IsStorable;
		}

		/// <summary>
		/// Returns whether this object is rotatable or not.
		/// </summary>
		public bool CanRotateEditableItem()
		{
			return false;
		}

		/// <summary>
		/// Does nothing, wall decorations cannot be rotated.
		/// </summary>
		public void RotateEditableItem()
		{
		}

		/// <summary>
		/// Stores the item either in the store or in the community hub, whichever is applicable (non deletable)
		/// </summary>
		public bool StoreEditableItem()
		{
			if (!CanStoreEditableItem()) {
				return false;
			}
			// Storage is updated first. If it refuses, no change event is sent and the deco stays
			// on the wall.
			if (!BoardStorageManager.Instance.StoreBoardItem(_itemId, 1, true)) {
				return false;
			}

			//Update positions
			Vector3 localPosition = _wall.gameObject.transform.position;
			// Rounded before conversion as well as after it, and clamped at 0 like the other
			// paths.
			localPosition.x = localPosition.x < 0 ? (float)0 : (float)Mathf.Round(localPosition.x);
			localPosition.z = localPosition.z < 0 ? (float)0 : (float)Mathf.Round(localPosition.z);
			
			localPosition = CellBoardExtensions.ClientToServerVector(localPosition);

			StoreWallDecoChangeEventMessage storeMesg =
				new StoreWallDecoChangeEventMessage(Mathf.RoundToInt(localPosition.x),
				                                     Mathf.RoundToInt(localPosition.z), _itemId, _wall.Orientation);
			// Queued before RemoveDecoration, while _wall still provides the position and
			// orientation read above.
			ChangeEventController.Instance.AddChangeEvent(storeMesg);
			_wall.RemoveDecoration(true);

			return true;
		}

		/// <summary>
		/// Returns whether this object is sellable or not.
		/// </summary>
		public bool CanSellEditableItem()
		{
			return !_message.IsNonSellable;
		}

		/// <summary>
		/// Sells the item, after sending information about the item being sold.
		/// </summary>
		public void SellEditableItem()
		{
			// Does nothing for items that cannot be sold.
			if (CanSellEditableItem()) {
				Vector3 localPosition = _wall.gameObject.transform.position;
				localPosition.x = localPosition.x < 0 ? (float)0 : (float)localPosition.x;
				localPosition.z = localPosition.z < 0 ? (float)0 : (float)localPosition.z;
				
				localPosition = CellBoardExtensions.ClientToServerVector(localPosition);

				SellWallDecoChangeEventMessage message =
					new SellWallDecoChangeEventMessage(Mathf.RoundToInt(localPosition.x),
					                                    Mathf.RoundToInt(localPosition.z), _itemId, _wall.Orientation);
				ChangeEventController.Instance.AddChangeEvent(message);
				ICellBoardItemMessage sellItemMessage = CellBoardItemList.Instance.LoadById(_itemId);
				// The cash credited is the sellingPrice from the item list.
				CurrencyManager.Instance.AddCurrency(sellItemMessage.CellBoardItem.sellingPrice, 
				                                     CurrencyManager.CurrencyType.CASH);
				_wall.RemoveDecoration(true);
			}
		}

		/// <summary>
		/// Checks to see if item is in a valid position. This function depends upon the type of assets, there are
		/// different rules for different types of assets.
		/// </summary>
		/// <returns><c>true</c>, if item placement is valid, <c>false</c> otherwise.</returns>
		public bool IsItemPlacementValid()
		{
			return _dataSource.IsWallDecoPlacementValid(this);
		}

		/// <summary>
		/// Returns true if the object has already been placed in the world, false if it is to be placed a new instance
		/// </summary>
		public bool IsPlacedInWorld()
		{
			return _wall != null;
		}

		/// <summary>
		/// Checks whether this item can be added to the wall or not. This function depends upon the type of assets.
		/// There are different rules for different asset types.
		/// </summary>
		/// <returns><c>true</c>, if asset can add item, <c>false</c> otherwise.</returns>
		public bool CanAddItem()
		{
			var itemList = CellBoardItemList.Instance;
			//If Item Id is invalid
			if (!itemList.ContainsKey(_itemId)) {
				return false;
			}

			//If the item is not in a valid position
			if (!IsItemPlacementValid()) {
				return false;
			}

			//If the user cannot afford this object
			var itemMessage = itemList[_itemId];
			// Affordability is checked only when nothing is in storage, so a stored copy is placed
			// without cost.
			if (!(BoardStorageManager.Instance.HasItem(_itemId)) &&
			   !(CurrencyManager.Instance.CheckIfUserCanAfford((ICurrencyPurchasable)itemMessage))) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Adds the wall deco to the wall using the wall which is near the item
		/// </summary>
		public bool AddItem()
		{
			if (!CanAddItem()) {
				return false;
			}

			//Add the item to the game context
			WallBlock newWall = _dataSource.GetWallWithCoordinates(GridPosition, transform.rotation);
			newWall.AddDecoration(this);

			//Add the item to the change event

			Vector3 localPosition = transform.parent.position;
			localPosition.x = localPosition.x < 0 ? (float)0 : (float)localPosition.x;
			localPosition.z = localPosition.z < 0 ? (float)0 : (float)localPosition.z;

			localPosition = CellBoardExtensions.ClientToServerVector(localPosition);

			//add message to the Pending update manager ,create a IChangeEvent type object
			IChangeEvent pendingMesg;
			//If the item was Retrieved from the store, we need to create a "Unstore Change event, else an "Add Change event
			if (BoardStorageManager.Instance.HasItem(_itemId)) {
				// Taken from storage, so no currency is spent.
				pendingMesg = new UnstoreWallDecoChangeEventMessage(Mathf.RoundToInt(localPosition.x),
			                                                Mathf.RoundToInt(localPosition.z),
			                                                _itemId, newWall.Orientation);	
				BoardStorageManager.Instance.UnstoreItem(_itemId);
			}
			else {
				pendingMesg = new AddWallDecoChangeEventMessage(Mathf.RoundToInt(localPosition.x),
				                                              Mathf.RoundToInt(localPosition.z),
				                                              _itemId, newWall.Orientation);
				CellBoardItemList itemList = CellBoardItemList.Instance;
				ICellBoardItemMessage itemMessage = itemList[_itemId];
				CurrencyManager.Instance.SpendCurrency((ICurrencyPurchasable)itemMessage);
				
				if (!(BoardStorageManager.Instance.HasItem(_itemId))) {
					EventManager.BroadcastEvent(new GainItemEvent(_itemId, 1));
				}
			}

			// Broadcast for both new and unstored items. GainItemEvent is broadcast only for new
			// ones.
			EventManager.BroadcastEvent(new PlaceItemEvent(_itemId));

			// Queued last, after storage and currency have already changed locally.
			ChangeEventController.Instance.AddChangeEvent(pendingMesg);
			return true;

		}

		/// <summary>
		/// Remove item from the Wall.
		/// </summary>
		public void RemoveItem()
		{
			// Set before the deferred Destroy, so IsItemRemoved is true while the object still
			// exists this frame.
			_itemRemoved = true;
			// Unity's bool conversion is false for a destroyed WallBlock as well as for null.
			if (_wall) {
				_wall.RemoveDecoration(false);
			}
			DestroyBlock();
		}

		/// <summary>
		/// Returns a flag indicating, if the item has been removed.
		/// </summary>
		public bool IsItemRemoved()
		{
			return _itemRemoved;
		}

		#endregion

		#region IGridObject Implementation
		/// <summary>
		/// Mesh merge controller for this objects mesh.
		/// </summary>
		public MeshMergeController MeshMergeController {
			get {
				return _meshMergeController;
			}
		}

		/// <summary>
		/// Gets the grid position of the block (top left)
		/// </summary>
		/// <value>The grid position.</value>
		public IntVector2 GridPosition {
			get {
				// Converts the centre to the top-left cell. Size.y is the x extent here. Example:
				// x = 5.0 with extent 3 gives floor(5 - 1) = 4. Results below 0 clamp to 0.
				int x = Mathf.Max (0, Mathf.FloorToInt (transform.position.x - ((float)Size.y - 1) / 2));
				int y = Mathf.Max (0, Mathf.FloorToInt (transform.position.z - ((float)Size.x - 1) / 2));
				return IntVector2.Of (x, y);
			}
		}

		/// <summary>
		/// Gets the size of the Wall Deco block in world coordinates
		/// </summary>
		/// <value>The size.</value>
		public IntVector2 Size {
			get { 
				//Rotation for the actual block
				Vector3 parentEulerAngles = gameObject.transform.eulerAngles; 
				//Rotation for the parent wallblock
				if (Mathf.RoundToInt(parentEulerAngles.y) == 90 || 
				    gameObject.transform.parent != null && 
				    Mathf.RoundToInt(gameObject.transform.parent.eulerAngles.y) == 90) {
					// At 90 degrees on the deco or its parent, the stored size is used. Any other
					// angle, including 270, uses the swapped size. For example, (2,1) becomes
					// (1,2) at 0.
					return _size;
				}
				return _invertedSize ;
			}
		}

		/// <summary>
		/// Gets the grid rotation.
		/// </summary>
		/// <value>The grid rotation by angle, 90, 180, 270 or 0.</value>
		public int GridRotation {
			get {
				// eulerAngles.y lies in [0, 360), so -90 reads as 270, and 359.7 rounds to 360.
				return Mathf.RoundToInt(transform.eulerAngles.y);
			}
		}
		#endregion

		/// <summary>
		/// Called when selected decoration is moving from a place a different place in
		/// Editing mode. Projects the decoration on top of the wall , after deciding on
		/// which wall to project the decoration. Also transform the rotation of the decoration
		/// to be the same as that of the wall.
		/// </summary>
		public void OnDragUpdated()
		{
			WallBlock wall = _dataSource.GetProjectedWallWithCoordinates(transform.position, transform.rotation);
			// Off any wall, the rotation is left as it is. Position is never changed here.
			if(wall != null) {
				transform.rotation = wall.transform.rotation;
			}
		}
	}
}
