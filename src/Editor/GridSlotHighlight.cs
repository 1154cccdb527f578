/*
 * Draws a slot's highlight by swapping its frame to a highlight material, raising the frame's
 * sorting order, and showing a tinted body sprite. Unhighlighting restores the frame's cached
 * material and order and hides the body.
 */
using UnityEngine;

namespace Belsavel.CellBoard
{
public class GridSlotHighlight : MonoBehaviour
{
    // Public member data
    public MeshRenderer frame;
    public SpriteRenderer body;

    private int origSortOrder;
    public Material frameHighlightMaterial;
    private Material sharedMaterial;


    // MonoBehaviour functions
    void Awake ()
    {
        // When either renderer is unassigned, the original order and material are not cached, so
        // unhighlighting would restore default values.
        if (frame == null || body == null)
        {
            return;
        }
        origSortOrder = frame.sortingOrder;
        sharedMaterial = frame.sharedMaterial;
    }

    public void HighlightSlot (Color color)
    {
        frame.material = frameHighlightMaterial;
        // Each call raises the order again, so repeated highlights stack; UnhighlightSlot resets
        // it to the cached value.
        frame.sortingOrder++;

        body.color = color;
        body.gameObject.SetActive (true);
    }

    public void UnhighlightSlot ()
    {
        frame.material = sharedMaterial;
        frame.sortingOrder = origSortOrder;
        body.gameObject.SetActive (false);
    }
}
}
