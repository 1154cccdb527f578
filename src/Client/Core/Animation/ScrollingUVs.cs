/*
 * Scrolls the main texture of every material on this object and its children by speed per second,
 * starting from origin.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollingUVs : MonoBehaviour 
{
	private List<Material> materials;
	
	public Vector2 origin = new Vector2(0.0f, 0.0f);
	public Vector2 speed = new Vector2(0.0f, 0.0f);
	private Vector2 offset = new Vector2(0.0f, 0.0f);
	
	void Start () 
	{
		materials = new List<Material>();
		
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		for (int i=0; i<renderers.Length; ++i)
		{
			for (int j=0; j<renderers[i].materials.Length; ++j)
			{
				materials.Add(renderers[i].materials[j]);
			}
		}

		offset = origin;
	}
	
	void Update () 
	{
		offset += speed * Time.deltaTime;
		// Repeat wraps each axis into [0, 1), so 1.25 becomes 0.25, and the offset stays small
		// over long runs.
		offset.Set(Mathf.Repeat(offset.x, 1.0f), Mathf.Repeat(offset.y, 1.0f));
		for (int i=0; i<materials.Count; ++i)
		{
			materials[i].SetTextureOffset("_MainTex", offset);
		}
	}
}
