/*
 * Displays a level node: its number, lit stars, a lock marker, and a button whose taps go back to
 * the LevelNodeController. Configure can run many times; each call rewrites the display, but the
 * button is hooked only on the first call.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Core;

namespace Belsavel.Game
{
    public class LevelNodeView : MonoBehaviour, IConfigurable<LevelNodeController>
    {
        [SerializeField]
        private Text _levelNumberText;
        [SerializeField]
        private GameObject[] _stars = new GameObject[0];
        [SerializeField]
        private GameObject _lockedObject;
        [SerializeField]
        private Button _button;

        private LevelNodeController _controller;

        public void Configure(LevelNodeController controller)
        {
            // The first call is recognised by no controller having been stored yet.
            bool firstConfigure = _controller == null;
            _controller = controller;

            if (_levelNumberText == null)
            {
                // Falls back to the first Text among the children, inactive ones included, when
                // none is assigned.
                _levelNumberText = GetComponentInChildren<Text>(true);
            }
            if (_levelNumberText != null)
            {
                _levelNumberText.text = controller.LevelId.ToString();
            }

            int stars = controller.Stars;
            for (int i = 0; i < _stars.Length; i++)
            {
                if (_stars[i] != null)
                {
                    // Star object i is shown when i is below the star count; e.g. 2 stars with 3
                    // objects shows indexes 0 and 1 and hides 2.
                    _stars[i].SetActive(i < stars);
                }
            }

            if (_lockedObject != null)
            {
                // The lock marker is shown exactly while the controller reports the level as
                // locked.
                _lockedObject.SetActive(!controller.IsUnlocked);
            }

            if (_button == null)
            {
                _button = GetComponentInChildren<Button>(true);
            }
            // Adding the listener only on the first Configure keeps Refresh from stacking
            // duplicate click handlers that would tap the node several times.
            if (_button != null && firstConfigure)
            {
                _button.onClick.AddListener(OnNodeTapped);
            }
        }

        public void OnNodeTapped()
        {
            if (_controller != null)
            {
                _controller.OnNodeTapped();
            }
        }
    }
}
