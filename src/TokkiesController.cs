/*
 * Drives one tokkie enemy. Each physics step it walks toward a point moving on a looping path and
 * turns its facing toward where the player will be in half a second. On a sine timer it coughs a
 * jet into the fluid field, then plays a slogan later in the cycle. Path and timer depend on the
 * play manager's playTime plus randomOffset, so every reference the spawner assigns is needed
 * before the first step.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

public class TokkiesController : MonoBehaviour
{
	[NonSerialized]
	public GameManager gameManager;
	[NonSerialized]
	public PlayManager playManager;
	[NonSerialized]
	public FluidField fluidField;
	[NonSerialized]
	public PlayerController player;
	public AudioSource audioSource;
	public AudioClip[] coughSounds = new AudioClip[6];
	public AudioClip[] slogans = new AudioClip[14];
	public SpriteRenderer spriteRenderer;
	public Sprite[] tokkiesSprite = new Sprite[2];
	public Rigidbody2D body;

	Vector2 bodyDirection;
	float weaponFireCooldown;
	const float weaponFireCooldownDuration = 0.6f;
	public float randomOffset;
	float distanceWalked;
	bool sloganPlayedThisWave;

	void Start()
	{
		bodyDirection = Vector2.down;
		distanceWalked = 0;
		sloganPlayedThisWave = false;
	}

	void FixedUpdate()
	{
		if(bodyDirection.x > 0.1f)
		{
			spriteRenderer.flipX = false;
		}
		if(bodyDirection.x < -0.1f)
		{
			spriteRenderer.flipX = true;
		}
		distanceWalked += body.velocity.magnitude * Time.fixedDeltaTime;
		// Swaps between the two sprites every 2/3 of a unit walked.
		spriteRenderer.sprite = tokkiesSprite[((int) (distanceWalked * 1.5f)) % 2];

		// plot random circle with cosine wave
		const float kWaveFrequency = 0.172f;
		const float kXWaveAmplitude = 8.6f;
		const float kYWaveAmplitude = 4.2f;
		// The target traces a curve spanning ±8.6 by ±4.2 units, with y at 1.721 times the x
		// frequency. Doubling randomOffset shifts each tokkie along the curve; offset 3.4 adds 6.8
		// to the time term.
		Vector2 randomWalkTarget = new Vector2(
			Mathf.Sin((randomOffset * 2.0f + playManager.playTime) * kWaveFrequency) * kXWaveAmplitude,
			Mathf.Cos((randomOffset * 2.0f + playManager.playTime) * kWaveFrequency * 1.721f) * kYWaveAmplitude
		) - body.position;
		Vector2 randomWalkDirection = randomWalkTarget.normalized;

		// aim weapon towards player
		Vector2 towardPlayer = (player.body.position + player.body.velocity * 0.5f) - body.position;
		Vector2 towardPlayerNormalized = towardPlayer.normalized;
		// Facing moves at most 5 units of vector length per second, so it swings toward the player
		// gradually instead of snapping.
		bodyDirection = Vector2.MoveTowards(bodyDirection, towardPlayerNormalized, 5.0f * Time.fixedDeltaTime).normalized;

		// walk randomly
		body.AddForce(randomWalkDirection * 100.0f * Time.fixedDeltaTime);

		// fire weapon
		const float kWeaponFireClock = 10.0f;
		// fireSin has a 10 second period, phase-shifted by randomOffset radians. It stays below
		// -0.85 for about 1.8 seconds per cycle, and the 0.6 second cooldown limits coughs in that
		// window to about three.
		float fireSin = Mathf.Sin(randomOffset + playManager.playTime / kWeaponFireClock * 2.0f * Mathf.PI);
		if(fireSin < -0.85f && weaponFireCooldown <= 0)
		{
			audioSource.clip = coughSounds[UnityEngine.Random.Range(0, coughSounds.Length)];
			audioSource.volume = 0.4f;
			audioSource.pitch = 0.99f + UnityEngine.Random.value * 0.2f;
			// Pan follows x, reaching full left or right at x = ±10.
			audioSource.panStereo = Mathf.Clamp(body.position.x * 0.1f, -1.0f, 1.0f);
			audioSource.Play();

			// Clearing the flag lets the next peak of fireSin play a slogan again.
			sloganPlayedThisWave = false;

			// Pushes fluid along the facing at speed 20 and recoils the tokkie the opposite way.
			fluidField.SetVelocity(transform.position, bodyDirection * 20.0f, 0.45f, 500.0f, 1.0f);
			body.AddForce(bodyDirection * -100.0f);
			weaponFireCooldown = weaponFireCooldownDuration;
		}
		weaponFireCooldown = Mathf.Max(0, weaponFireCooldown - Time.fixedDeltaTime);

		// When fireSin rises above 0.75, one random slogan plays per cycle on the same
		// AudioSource, replacing any cough still playing.
		if(fireSin > 0.75f && !sloganPlayedThisWave)
		{
			audioSource.clip = slogans[UnityEngine.Random.Range(0, slogans.Length)];
			audioSource.volume = 0.3f - UnityEngine.Random.value * 0.1f;
			audioSource.pitch = 0.96f + UnityEngine.Random.value * 0.04f;
			audioSource.panStereo = Mathf.Clamp(body.position.x * 0.1f, -1.0f, 1.0f);
			audioSource.Play();
			sloganPlayedThisWave = true;
		}
	}

	float GetQuantizedAngle(float input, int dimensions)
	{
		return Mathf.RoundToInt(input / 360.0f * dimensions) * 360.0f / dimensions;
	}
}
