/*
 * Shifts the main texture of one of two assigned materials to a preset offset chosen by index.
 * Each method checks that enough materials are listed and that the slot is assigned; otherwise it
 * logs a message and does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharUVOffset : MonoBehaviour {
	
	const int kMtlOne = 0;
	const int kMtlTwo = 1;
	
	public List<Material> materials;
	public List<Vector2> offsets;

    public void OffsetUVFirstMtl(int offsetIndex)
    {
		if(materials.Count >= 1)
		{
			if(materials[ kMtlOne ] == null)
			{
                Debug.Log("Please assign a material to mtl 1!");
				return; 
			}
            // This changes the material object itself, so every renderer using this material shows
            // the new offset. offsetIndex must be a valid index into offsets.
            materials[ kMtlOne ].SetTextureOffset("_MainTex", offsets[ offsetIndex ]);
        }
        else
        {
            Debug.Log("You have not specified enough materials!");
        }
    }
	
    public void OffsetUVSecondMtl(int offsetIndex)
    {
        if (materials.Count >= 2)
        {
            if (materials[ kMtlTwo ] == null)
            {
                Debug.Log("Please assign a material to mtl 2!");
                return;
            }
			materials[ kMtlTwo ].SetTextureOffset("_MainTex", offsets[ offsetIndex ]);
		}
		else
		{
			Debug.Log("You have not specified enough materials!");
		}
	}
}
