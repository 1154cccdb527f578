/*
 * After half a second, tints the object a fixed light blue, fades its alpha by 2 per second, and
 * scales it linearly with elapsed time, e.g. 1.5 times at one second.
 */
using UnityEngine;

public class AlphaFade : MonoBehaviour {
	Material m;
	float startTime;

	// Use this for initialization
	void Start () {
	
		// Reading .material gives this renderer its own material instance, so the fade affects
		// only this object.
		m = this.GetComponent<Renderer>().material;
		startTime = Time.time;
	
	}
	
	// Update is called once per frame
	void Update () {

		if (Time.time - startTime >= .5f) {
		
			Color c = m.color;
			c.r = .6f;
			c.g = .75f;
			c.b = 1.0f;
			c.a -= Time.deltaTime * 2.0f;
		
			this.GetComponent<Renderer>().material.color = c;
			this.transform.localScale = new Vector3(1.5f, 1.5f, 0.0f) * (Time.time - startTime);
		
		}
	}
}
