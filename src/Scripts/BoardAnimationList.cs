/*
 * Keeps the running board animations, starts each one as it is added, and lets the caller poll
 * until all have finished.
 */
using System.Collections.Generic;

namespace Belsavel.Game
{
	public class BoardAnimationList
	{
		private List<IBoardAnimation> _animations = new List<IBoardAnimation>();

		public void Add(IBoardAnimation animationToAdd)
		{
			_animations.Add (animationToAdd);
			animationToAdd.StartAnimation ();
		}

        public void Add(List<IBoardAnimation> animationsToAdd)
        {
            _animations.AddRange(animationsToAdd);
            foreach (IBoardAnimation animationToAdd in animationsToAdd)
            {
                animationToAdd.StartAnimation();
            }
        }

		public bool Animating()
		{
			if (_animations.Count == 0) {
				return false;
			} else {
				// Walks backwards so that RemoveAt does not shift entries still to be checked.
				// Finished animations are destroyed and dropped here, so each poll also cleans up.
				for (int i = _animations.Count - 1; i >= 0; --i) {
					var animation = _animations[i];
					if (animation.ShouldDestroy()) {
						animation.Destroy();
						_animations.RemoveAt(i);
					}
				}

				return _animations.Count > 0;
			}
		}

		public void Clear()
		{
			// Destroys every animation, whether or not it has finished.
			for (int i = _animations.Count - 1; i >= 0; --i) {
				var animation = _animations[i];
				if (animation != null) {
					animation.Destroy();
				}
			}
			_animations.Clear ();
		}
	}
}
