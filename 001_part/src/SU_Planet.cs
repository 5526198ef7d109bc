/*
 * Spins this object every frame at planetRotation degrees per second, using the transform cached
 * in Start.
 */
using UnityEngine;

public class SU_Planet : MonoBehaviour
{
    
	public   Vector3    planetRotation;

	Transform _cacheTransform;

	void Start ()
	{
		_cacheTransform = transform;
	}

	void Update ()
	{
		if(_cacheTransform != null)
		{
			_cacheTransform.Rotate((planetRotation * Time.deltaTime));
		}

	}

}
