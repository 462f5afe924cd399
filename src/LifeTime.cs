/*
 * Destroys its object lifeTime seconds after Start.
 */
using UnityEngine;

public class LifeTime : MonoBehaviour
{
	public float lifeTime;

	void Start()
	{
		Destroy(gameObject, lifeTime);
	}
	
}
