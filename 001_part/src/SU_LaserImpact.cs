/*
 * Finds a child named "light", moves it up, and each frame sets its intensity from the live
 * particle count.
 */
using UnityEngine;

public class SU_LaserImpact : MonoBehaviour
{
	public Transform _cacheLight;
	
	// Use this for initialization
	void Start () {
		// Without this child, _cacheLight stays unset and Update does nothing.
		if (transform.Find("light")) {
			_cacheLight = transform.Find("light");
			_cacheLight.light.intensity = 1f;
			_cacheLight.transform.Translate(Vector3.up*5f,Space.Self);
		} else {
			Debug.LogWarning("Missing required child light. Impact light effect won't be visible");
		}
	
	}
	
	// Update is called once per frame
	void Update () {
		if (_cacheLight != null) {
			// For example, 25 particles give an intensity of 0.5, and 50 give 1.
			_cacheLight.light.intensity = transform.particleEmitter.particleCount / 50f;
		}
	
	}
}
