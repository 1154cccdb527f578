/*
 * Single on-screen menu for one expansion sign. Show binds a sign, Update refreshes the label each
 * frame while a sign is bound, and the buttons forward to that sign. Hide or a missing sign closes
 * the menu.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belsavel.Expansion
{
	public class ExpansionView : MonoBehaviour
	{
		public static ExpansionView Instance { get; private set; }

		public GameObject menu;
		public Text label;

		private ExpansionSignBehaviour _sign;

		void Awake()
		{
			Instance = this;
			menu.SetActive(false);
		}

		void OnDestroy()
		{
			// This only clears Instance if it still points here, so a newer view that registered
			// itself is kept.
			if (Instance == this)
			{
				Instance = null;
			}
		}

		public void Show(ExpansionSignBehaviour sign)
		{
			_sign = sign;
			menu.SetActive(true);
			UpdateLabel();
		}

		void Update()
		{
			// With the menu open but no sign bound, there is nothing to display, so the menu
			// closes.
			if (menu.activeSelf && _sign == null)
			{
				Hide();
			}
			else if (_sign != null)
			{
				UpdateLabel();
			}
		}

		private void UpdateLabel()
		{
			// For example, this gives "Expansion 3: expanding, 42 s left, speed-up 5 gems", or
			// "Expansion 3: not started".
			string state = _sign.IsExpanding() ? "expanding, " + _sign.TimeLeft + " s left, speed-up " + _sign.FertilizeCost + " gems" : "not started";
			label.text = "Expansion " + _sign.ExpansionId + ": " + state;
		}

		public void StartExpansion()
		{
			if (_sign != null)
			{
				_sign.StartExpansion();
			}
		}

		public void SpeedUp()
		{
			if (_sign != null)
			{
				_sign.ExpansionFertilize();
			}
		}

		public void Hide()
		{
			_sign = null;
			menu.SetActive(false);
		}
	}
}
