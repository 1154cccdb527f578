/*
 * Swaps the skinned mesh and material each frame according to the camera's distance. Distances are
 * compared as squares to avoid a square root. lodMeshes and materials need one more entry than
 * distances, or the component disables itself at Start.
 */
using UnityEngine;

namespace Belsavel.Core
{
	public class CharacterLODController : MonoBehaviour {
		
		public Mesh[] lodMeshes;
		public Material[] materials;

		public float[] distances;
		
		Vector3 camPos;
		
		float[] distancesSquared;
		
		void Start () {
			if(lodMeshes.Length != distances.Length+1)
			{
				Debug.LogWarning(string.Format("{0}: doesn't have proper inputs.  Make sure the number of meshes is one more than the number of distances.", name));
				enabled = false;
				return;
			}
			
			if(lodMeshes.Length != materials.Length)
			{
				Debug.LogWarning(string.Format("{0}: doesn't have proper inputs.  Make sure the number of meshes is equal to the number of materials.", name));
				enabled = false;
				return;
			}
			
			//done in the start so we don't have to keep doing it in the update loop
			distancesSquared = new float[distances.Length];
			
			for(int i = 0; i < distances.Length; i++)
			{
				distancesSquared[i] = distances[i] * distances[i];
			}
		}
		
		void Update () {
			camPos = Camera.main.transform.position;
			
			SkinnedMeshRenderer rend = GetComponent<SkinnedMeshRenderer>();
			
			float currentDistanceSquared = (camPos - transform.position).sqrMagnitude;
			
			float curDistance = float.MaxValue, lastDistance = float.MaxValue;
			
			int i;
			
			for(i = 0; i < distancesSquared.Length; i++)
			{
				curDistance = distancesSquared[i];
				
				// Thresholds are expected in descending order. With distances {20, 10}, a camera
				// 15 units away (225) falls between 100 and 400 at i = 1 and gets lodMeshes[1].
				// Anything beyond 20 matches at i = 0 and gets lodMeshes[2].
				if(currentDistanceSquared > curDistance && currentDistanceSquared < lastDistance) 
				{
					rend.sharedMesh = lodMeshes[lodMeshes.Length-i-1];
					GetComponent<Renderer>().material = materials[lodMeshes.Length-i-1];
				}
				
				lastDistance = curDistance;
			}
			
			// Inside the smallest threshold lodMeshes[0] is used. A distance of exactly 0, or
			// exactly on a threshold, changes nothing this frame.
			if(currentDistanceSquared > 0 && currentDistanceSquared < lastDistance)
			{
				rend.sharedMesh = lodMeshes[0];
				GetComponent<Renderer>().material = materials[0];
			}
		}
	}
}
