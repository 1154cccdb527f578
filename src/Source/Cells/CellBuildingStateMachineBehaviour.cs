/*
 * Lets animator state machine behaviours reach the building component that owns their animator,
 * which assigns itself in its Awake, and defines an attribute carrying one true/false flag.
 */
using System;

using UnityEngine;

namespace Belsavel.CellBoard
{
	public class CellBuildingStateMachineBehaviour : StateMachineBehaviour
	{
		public CellBuildingBehaviour BuildingBehaviour {  get;  set;  }
	}

	[AttributeUsage(AttributeTargets.All)]
	public class ShouldAttachWhileBuildingAttribute : Attribute 
	{
		private bool _shouldAttachWhileBuilding;
		
		public ShouldAttachWhileBuildingAttribute(bool value)
		{
			_shouldAttachWhileBuilding = value;
		}
		
		public bool ShouldAttachWhileBuilding
		{
			get {  return _shouldAttachWhileBuilding;  }
		}
	}
}
