/*
 * Each physics step, pulls this body's velocity toward the fluid velocity sampled at its position,
 * closing a fraction influenceFactor*fixedDeltaTime of the gap, like FluidField.SetVelocity in
 * reverse.
 */
using UnityEngine;


public class FluidFieldSubject : MonoBehaviour
{
	public FluidField fluidField;
	public float influenceFactor = 0.5f;


	private void FixedUpdate()
	{
		Rigidbody2D thisRigidBody2D = GetComponent<Rigidbody2D>();
		Vector2 fluidVelocity = fluidField.GetVelocity(thisRigidBody2D.position);

		Vector2 velocityDifference = fluidVelocity - thisRigidBody2D.velocity;
		float currentInfluenceFactor = velocityDifference.magnitude * influenceFactor;
		thisRigidBody2D.velocity = Vector2.MoveTowards(thisRigidBody2D.velocity, fluidVelocity, currentInfluenceFactor * Time.fixedDeltaTime);
	}
}
