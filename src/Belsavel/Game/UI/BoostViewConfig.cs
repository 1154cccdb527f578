/*
 * Bundles the boosts controller, a boost index and a position, the data for configuring a boost
 * purchase view.
 */
using UnityEngine;

namespace Belsavel.Game.UI
{
	public class BoostViewConfig
	{
		public IBoostsViewController controller;
		public int index;
		public Vector3 position;
	}
}
