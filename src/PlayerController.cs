/*
 * Moves the player from the gamepad left stick and the arrow keys, and accumulates infection from
 * the fluid density at its position. Masks and vaccines arrive through EatPowerup, raising
 * immunity and lowering infection. Infection latches once it reaches 1. fluidField must be set
 * before the first physics step.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController : MonoBehaviour
{
	[NonSerialized]
	public GameManager gameManager;
	[NonSerialized]
	public FluidField fluidField;
	public SpriteRenderer spriteRenderer;
	public Sprite[] playerSprite = new Sprite[2];

	public float immunityFactor {get; private set;}
	public float infectionLevel {get; private set;}
	public bool infected {get; private set;}
	public int vaccinesTaken {get; private set;}
	public Rigidbody2D body;
	float distanceWalked;

	void Start()
	{
		immunityFactor = 0.0f;
		infectionLevel = 0.0f;
		infected = false;
		vaccinesTaken = 0;
	}
	void FixedUpdate()
	{
		// Immunity cuts exposure by at most half, to a factor of 0.5 at immunity 1; two vaccines
		// remove exposure entirely.
		float infectionFactor = 1.0f - immunityFactor * 0.5f;
		if(vaccinesTaken >= 2)
		{
			infectionFactor = 0.0f;
		}
		Vector2 moveDirection = Gamepad.current?.leftStick.ReadValue() ?? default;
		// Stick and keys add together; a combined input longer than 1 is normalized so diagonals
		// are not faster.
		moveDirection += new Vector2((Keyboard.current.leftArrowKey.isPressed ? -1 : 0) + (Keyboard.current.rightArrowKey.isPressed ? 1 : 0), ((Keyboard.current.downArrowKey.isPressed ? -1 : 0) + (Keyboard.current.upArrowKey.isPressed ? 1 : 0)));
		if(moveDirection.magnitude > 1.0f)
		{
			moveDirection.Normalize();
		}

		if(body.velocity.x > 0.2f)
		{
			spriteRenderer.flipX = false;
		}
		if(body.velocity.x < -0.2f)
		{
			spriteRenderer.flipX = true;
		}
		distanceWalked += body.velocity.magnitude * Time.fixedDeltaTime;
		// Swaps between the two sprites every 2/3 of a unit walked.
		spriteRenderer.sprite = playerSprite[((int) (distanceWalked * 1.5f)) % 2];

		body.AddForce(moveDirection * 300.0f * Time.fixedDeltaTime);

		if(!infected)
		{
			// The level changes per second by density^0.75 × factor − 0.03. For example, density
			// 0.16 at full exposure gives about 0.25 − 0.03 = 0.22, while zero density lowers the
			// level by 0.03.
			infectionLevel += (Mathf.Pow(fluidField.GetDensity(body.position), 0.75f) * infectionFactor - 0.03f) * Time.fixedDeltaTime;
			if(infectionLevel >= 1.0f)
			{
				infected = true;
			}

			// infected is set before the clamp, so reaching 1 ends further updates, and the level
			// then stays at 1.
			infectionLevel = Mathf.Clamp01(infectionLevel);
		}
	}
	public void EatPowerup(Powerup.e_PowerupClass powerupClass)
	{
		switch(powerupClass)
		{
		case Powerup.e_PowerupClass.Mask:
			// A mask adds 0.15 immunity; a vaccine adds 0.35 and counts toward the two needed for
			// immunity. Both remove 0.2 infection, and immunity is capped at 1.
			immunityFactor += 0.15f;
			infectionLevel = Mathf.Clamp01(infectionLevel - 0.2f);
			break;
		case Powerup.e_PowerupClass.Vaccine:
			immunityFactor += 0.35f;
			infectionLevel = Mathf.Clamp01(infectionLevel - 0.2f);
			vaccinesTaken += 1;
			break;
		}
		immunityFactor = Mathf.Clamp01(immunityFactor);
	}
}
