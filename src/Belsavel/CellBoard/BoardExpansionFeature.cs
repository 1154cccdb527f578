using UnityEngine;
using Belsavel.Core;
using TypeReferences;
using Belsavel.Expansion;

namespace Belsavel.CellBoard 
{
/// <summary>
/// Displays all of the Board user Expansions
/// </summary>
public class BoardExpansionFeature : BoardFeature, IExpansionFeatureListener
{
	#region Singleton
	/// <summary>
	/// Set only by an instance whose configuration passed HandleAwake. Until then
	/// GetAnyActiveExpansionSign returns null.
	/// </summary>
	private static BoardExpansionFeature _instance = null;
	
	public static GameObject GetAnyActiveExpansionSign()
	{
		if (_instance == null)
		{
			return null;
		}
		return _instance.GetAnyExpansionSign();
	}
	#endregion

	private GameObject _view;

	public ExpansionBehaviour expansionWrapperPrefab;
	[ClassExtends(typeof(BoardExpansionFeatureModel),IncludeBase = true)]
	public ClassTypeReference featureModelType;
	
	protected BoardExpansionFeatureModel _cachedModel = null;

	#region Properties & Accessors

	public GameObject View {
		get {
			return _view;
		}
	}

	protected virtual BoardExpansionFeatureModel Model 
	{
		get
		{
			if (_cachedModel == null)
			{
				// Created on first use and then reused, including across ReloadData. The chosen
				// type must have a public parameterless constructor.
				_cachedModel = (BoardExpansionFeatureModel)System.Activator.CreateInstance(featureModelType.Type);
			}
			return _cachedModel;
		}
	}

	#endregion

	#region Lifecylce
	protected override void HandleAwake()
	{
		// A feature with no model type or no wrapper prefab removes its whole GameObject and never
		// becomes _instance.
		if (featureModelType == null) {
			Destroy(this.gameObject);
			return;
		}

		if (expansionWrapperPrefab == null) {
			Destroy(this.gameObject);
			return;
		}
		
		_instance = this;
		Initialize ();
	}

	#endregion

	protected override void ReloadData ()
	{
		Initialize ();
	}

	protected virtual void Initialize()
	{
		// A rebuild throws away the previous wrappers and stops this feature's coroutines before
		// recreating everything.
		if (_view != null) {
			Destroy(_view);
			StopAllCoroutines();
		}

		// The board has a root "view" that hold all child views such as user expansions 
		_view = this.transform.AddChild ("Expansions");
		_view.transform.parent = this.transform;
		_view.transform.localPosition = Vector3.zero;

		foreach( var obj in Singleton<SharedExpansionList>.Instance.Expansions) 
		{
			var expansionDataModel = obj as IExpansionMessage;
			var baseExpansion = expansionDataModel.BaseExpansion;
			// Disabled expansions and finished ones get no wrapper; all others get one, whether
			// started or not.
			if (baseExpansion.IsDisabled) {
				continue;
			}

			var userExpansion = Model.UserExpansion(baseExpansion.expansionId);
			if (userExpansion != null && userExpansion.ExpansionState == UserExpansionMessage.State.Complete)
				continue;
			
			// show incoming user expansions
			var expansionCenter = baseExpansion.Center;
			var serverX = baseExpansion.ServerX;
			var serverZ = baseExpansion.ServerZ;
			
			// Set expansion container position
			
			var expansionGO = GameObject.Instantiate(expansionWrapperPrefab.gameObject) as GameObject;
			expansionGO.transform.parent = _view.transform;
			expansionGO.transform.localPosition = expansionCenter;
			// Screen.LookCellBoard finds signs by the "Expansion" prefix of this name, so the
			// prefix must stay.
			expansionGO.name = string.Format("Expansion x:{0} z:{1}", serverX, serverZ);
			ExpansionBehaviour expansion = expansionGO.GetComponent<ExpansionBehaviour>();
			expansion.Setup(baseExpansion.expansionId,Model,this);
		}
	}

	/// <summary>
	/// Gets the first available expansion sign.
	/// </summary>
	/// <returns>The expansion sign.</returns>
	public GameObject GetAnyExpansionSign()
	{
		if (View == null || View.transform.childCount <= 0) {
			return null;
		}
		// Returns the first wrapper's first child. It is null only when no wrapper exists.
		return View.transform.GetChild(0).GetChild(0).gameObject;
	}
	
	public virtual bool StartUserExpansion(int expansionId)
	{
		return Model.StartUserExpansion (expansionId);
	}
	
	// groundTileId is usually zero, but if it is a valid value it will draw it as the ground for this expansion.
	// Used to show ground while it is revealing the expansion arrows & flame.
	public void FinishUserExpansion(int expansionId, int groundTileId=0)
	{
		Model.FinishUserExpansion(expansionId, groundTileId);
	}
}	
} // End namespace
