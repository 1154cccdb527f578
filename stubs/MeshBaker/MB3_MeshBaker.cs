// Stand-in for Mesh Baker: keeps the list of objects baked into the combined mesh (their own renderers off when asked); draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class MB3_MeshBaker : MonoBehaviour
{
	private List<GameObject> _objectsInCombined = new List<GameObject>();

	public List<GameObject> GetObjectsInCombined()
	{
		return new List<GameObject>(_objectsInCombined);
	}

	public void ClearMesh()
	{
		_objectsInCombined.Clear();
	}

	public bool AddDeleteGameObjects(GameObject[] gos, GameObject[] deleteGOs, bool disableRendererInSource)
	{
		if (deleteGOs != null)
		{
			foreach (GameObject go in deleteGOs)
			{
				if (_objectsInCombined.Remove(go) && disableRendererInSource && go != null && go.GetComponent<Renderer>() != null)
				{
					go.GetComponent<Renderer>().enabled = true;
				}
			}
		}
		if (gos != null)
		{
			foreach (GameObject go in gos)
			{
				if (go != null && !_objectsInCombined.Contains(go))
				{
					_objectsInCombined.Add(go);
					if (disableRendererInSource && go.GetComponent<Renderer>() != null)
					{
						go.GetComponent<Renderer>().enabled = false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Empty in this stub, unlike Mesh Baker, whose Apply writes the added and removed objects into
	/// the combined mesh.
	/// </summary>
	public void Apply()
	{
	}
}

public class MB2_UpdateSkinnedMeshBoundsFromBounds : MonoBehaviour
{
	public List<GameObject> objects = new List<GameObject>();
}
