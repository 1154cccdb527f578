/*
 * Shows one recipe goal ingredient: Start loads its icon, and each Configure asks the controller
 * for the goal amount still needed for this ingredient and switches between a number label, a
 * checkbox, or neither.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Core;
using Belsavel.UI;

namespace Belsavel.Game.UI
{
    public class PuzzleRecipeView : MonoBehaviour, IConfigurable<PuzzleViewController>
    {
        [HideInInspector]
        public RecipeAmountMessage recipeAmountMessage;

        [SerializeField] private Image _ingredientCheckbox;
        [SerializeField] private FontController _ingredientAmount;
        public Image ingredientImage;

        private PuzzleViewController _controller;
        /// <summary>
        /// Starts at -2 so the first Configure redraws for any amount other than -2; later calls
        /// only touch the widgets when the amount changes.
        /// </summary>
        private int _currentIngredientAmount = -2;

        //--------------------------------------------------------------------------------
        void Start()
        {
            // Prefers the UI-specific image name and falls back to the general one only when the
            // first is null; an empty string is still used as is.
            var imageName = recipeAmountMessage.IngredientImageUI();
            if (imageName == null)
            {
                imageName = recipeAmountMessage.IngredientImage();
            }

            ingredientImage.AsyncLoadSprite(imageName);
        }

        //--------------------------------------------------------------------------------
        public void Configure(PuzzleViewController inputController)
        {
            if (inputController == null)
                return;

            _controller = inputController;

            var amount = _controller.GoalAmountForKey(recipeAmountMessage);
            if (_currentIngredientAmount != amount)
            {
                _currentIngredientAmount = amount;
                // A positive amount shows the number, e.g. 3 shows "3"; zero hides the number and
                // shows the checkbox; a negative amount hides both.
                if (amount > 0)
                {
                    _ingredientAmount.text = amount.ToString();
                    _ingredientAmount.enabled = true;
                    _ingredientCheckbox.enabled = false;
                }
                else if (amount == 0)
                {
                    _ingredientAmount.text = string.Empty;
                    _ingredientAmount.enabled = false;
                    _ingredientCheckbox.enabled = true;
                }
                else
                {
                    _ingredientAmount.text = string.Empty;
                    _ingredientAmount.enabled = false;
                    _ingredientCheckbox.enabled = false;
                }
            }
        }
    }
}
