/*
 * Keeps an ordered list of doobers, newest at the end, and decides which are shown, highlighted
 * and collected. Each change to the list calls RefreshVisibility, which counts back from the
 * newest entry. When collectFromTop is set, collection always takes the newest doober, whichever
 * one was asked for.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.CellBoard
{
	public class DooberController
	{
		public	bool	collectFromTop;
		public	int		maxDoobersShown;
		public	float	dooberCollectionDelay;

		private List<IDoober> _doobers = new List<IDoober>();

		public void Add(IDoober doober) {
			// Duplicates are ignored, so a doober is held at most once and its Controller is set
			// only on the first add.
			if (_doobers.Contains(doober)) { return; }

			doober.Controller = this;
			_doobers.Add(doober);
			RefreshVisibility();
		}

		public void Collect(IDoober doober) {
			if (!_doobers.Contains(doober)) { return; }

			if (collectFromTop) {
				// The requested doober only has to be in the list; the newest one is collected in
				// its place.
				doober = _doobers[_doobers.Count-1];
			}

			_doobers.Remove(doober);
			doober.CollectionDelay = 0;
			doober.OnCollect();

			RefreshVisibility();
		}

		public void RemoveDoober(IDoober doober) {
			if (!_doobers.Contains(doober)) { return; }
			_doobers.Remove(doober);
		}

		public void CollectAll() {
			float	nextCollectionDelay = 0f;
			while (_doobers.Count > 0) {
				var doober 				= collectFromTop ? _doobers[_doobers.Count-1] : _doobers[0];
				// Delays grow by one step per doober, starting at one step, not zero; with
				// dooberCollectionDelay 0.2 and three doobers they get 0.2, 0.4 and 0.6.
				nextCollectionDelay 	+= dooberCollectionDelay;
				_doobers.Remove(doober);
				doober.CollectionDelay 	= nextCollectionDelay;
				doober.OnCollect();
				RefreshVisibility();
			}
		}		

		public void ClearAll() {
			for (int i=0; i<_doobers.Count; ++i) {
				_doobers[i].Clear();
			}
			_doobers.Clear();
		}

		public void Show() {
			RefreshVisibility();
		}

		public void Hide() {
			for (int i=0; i<_doobers.Count; ++i) {
				var doober = _doobers[i];

				if (!doober.IsVisible)
					continue;

				doober.IsVisible = false;
			}
		}

		private void RefreshVisibility() {
			// Zero turns off visibility handling, leaving every doober's IsVisible as it is.
			if (maxDoobersShown == 0) { return; }

			bool highlight = true;

			for (int i=0; i<_doobers.Count; ++i) {
				// i counts from the newest entry; with five doobers and maxDoobersShown 3, the
				// last three are shown and the first two are hidden.
				IDoober doober = _doobers[_doobers.Count-1-i];

				if(i < maxDoobersShown) {
					if(!doober.IsVisible)
						doober.IsVisible = true;

					// Only the newest doober can be highlighted, and only when it will be the next
					// one taken from the top.
					doober.Highlight(highlight && collectFromTop);
				} else {
					if (doober.IsVisible)
						doober.IsVisible = false;
				}
				highlight = false;
			}
		}
	}
}
