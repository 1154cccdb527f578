/*
 * Shows one, two or three star objects for a win, e.g. stars 2 leaves star0 and star1 on and star2
 * off; zero or less hides all, three or more shows all.
 */
using UnityEngine;
using UnityEngine.UI;

using Belsavel.UI;

namespace Belsavel.Game.UI
{
	public class PostGameWin : MonoBehaviour
	{
        public GameObject star0;
        public GameObject star1;
        public GameObject star2;

		public PostGameWin()
		{
        }
        
        public void SetupStars (int stars, GameObject postGameWinAnimationPrefab)
		{
            star0.SetActive(true);
            star1.SetActive(true);
            star2.SetActive(true);

            if(stars < 3)
            {
                star2.SetActive(false);
            }
            if(stars < 2)
            {
                star1.SetActive(false);
            }
            if(stars < 1)
            {
                star0.SetActive(false);
            }
		}
	}
}
