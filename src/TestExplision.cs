/*
 * When something collides with this object, its Rigidbody is pushed away from this object's
 * position by AddExplosionForce with power and radius; objects without a Rigidbody are left alone.
 */
using UnityEngine;

public class TestExplision : MonoBehaviour
{

	public float radius = 1.0F;
	public float power = 100.0F;

	void Start ()
	{
	}

	void OnEnable()
	{
	}
	
	void OnCollisionEnter(Collision other)
	{
		Rigidbody r = other.gameObject.GetComponent<Rigidbody>();
		Vector3 explosionPos = this.transform.position;

		if (r != null)
		{		
			r.AddExplosionForce (power, explosionPos, radius);
		}
	}
	
	void Update ()
	{
	}

	void OnDrawGizmosSelected ()
	{
	}
}
