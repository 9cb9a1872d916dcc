/*
 * Each physics step, stirs the fluid field toward this body's velocity around its position, adding
 * density there.
 */
using UnityEngine;


public class FluidFieldActor : MonoBehaviour
{
	public FluidField fluidField;
	public float influenceFactor = 0.5f;
	public float radius = 0.25f;


	private void FixedUpdate()
	{
		Rigidbody2D rigidbody = GetComponent<Rigidbody2D>();
		fluidField.SetVelocity(rigidbody.position, rigidbody.velocity, radius, influenceFactor);
	}
}
