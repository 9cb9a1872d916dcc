/*
 * Drives the game's scripts through the host's scene and its player loop, with a new class
 * instance for each test, so each test starts from a rebuilt scene and a freshly captured console.
 * All input is keys held for a span of game time, in 0.02 s steps. A calm run switches each new
 * enemy off after its step and keeps it in a list, so no enemy is left active to cough, and tests
 * can still count or revive the enemies. The helpers start a round, make dense air, wait for a
 * pickup and steer onto it. The tests then check positions, textures, screens and printed sound
 * lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's scene, time and input are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]


/// <summary>
/// One test a job of the game, each on a fresh scene that the host builds, played through the
/// stand-in's player loop with held keys.
/// </summary>
public class GameTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so this initializer resets the static loop and
	/// builds a fresh scene before the constructor redirects the console.
	/// </summary>
	readonly GameManager gameManager = Host.BuildScene();
	readonly StringWriter output = new StringWriter();
	/// <summary>
	/// Enemies that a calm run switched off as they came.
	/// </summary>
	readonly List<TokkiesController> enemies = new List<TokkiesController>();


	public GameTests()
	{
		// Sounds print lines to the console, so tests search this writer for lines such as "sound
		// cough", "sound slogan" or "sound pickup".
		Console.SetOut(output);
	}


	static T[] Find<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>();
	}


	/// <summary>
	/// Holds the keys for that many seconds of game time. A calm run switches each enemy off before
	/// it runs, so the air stays clean and the round goes on.
	/// </summary>
	void Run(float seconds, bool calm, params string[] keys)
	{
		Host.Hold(keys);
		// Steps are the seconds over the 0.02 s step, rounded: 0.1 s gives 5 steps and 4.7 s gives
		// 235.
		for (int i = 0; i < Mathf.RoundToInt(seconds / Time.fixedDeltaTime); i++)
		{
			PlayerLoop.Step();
			if (calm)
			{
				// Inactive objects are no longer found, so each enemy is added once, unless a test
				// revives it and a later calm run catches it again.
				foreach (TokkiesController enemy in Find<TokkiesController>())
				{
					enemy.gameObject.SetActive(false);
					enemies.Add(enemy);
				}
			}
		}
	}


	PlayerController StartRound(string key, bool calm)
	{
		// A step of its own holds the key between idle steps; scripts made during a step start
		// only on the next, and Single throws unless exactly one player exists by the end.
		Run(0.02f, calm);
		Run(0.02f, calm, key);
		Run(0.04f, calm);
		return Find<PlayerController>().Single();
	}


	/// <summary>
	/// Puts dense air around a point through the field's own SetVelocity, as a cough does.
	/// </summary>
	static void Cough(Vector2 position)
	{
		Find<FluidField>().Single().SetVelocity(position, new Vector2(0.0f, 1.0f), 1.0f, 1.0f, 250.0f);
	}


	/// <summary>
	/// The player waits against the right wall, where no pickup lands (they land within x ±8).
	/// </summary>
	Powerup WaitFor(Powerup.e_PowerupClass powerupClass)
	{
		// 100 * 50 steps of 0.02 s is 100 s of game time; after that the method gives null.
		for (int i = 0; i < 100 * 50; i++)
		{
			Powerup powerup = Find<Powerup>().FirstOrDefault(candidate => candidate.powerupClass == powerupClass);
			if (powerup != null)
			{
				return powerup;
			}
			Run(0.02f, true, "right");
		}
		return null;
	}


	/// <summary>
	/// Steers the player onto the pickup with the arrow keys, as a player would.
	/// </summary>
	void WalkOnto(PlayerController player, Powerup powerup)
	{
		// At most 20 s; the loop stops once the pickup leaves the active objects, at the end of
		// the step that destroyed it.
		for (int i = 0; i < 20 * 50 && Find<Powerup>().Contains(powerup); i++)
		{
			Vector2 way = (Vector2)powerup.transform.position - player.body.position;
			// An arrow is held only while the gap on its axis is over 0.1 units; an empty string
			// holds nothing, since Hold checks only known names.
			Run(0.02f, true, way.x > 0.1f ? "right" : way.x < -0.1f ? "left" : "", way.y > 0.1f ? "up" : way.y < -0.1f ? "down" : "");
		}
		Run(0.02f, true);
	}


	[Fact]
	public void StartShowsTheIntro()
	{
		Run(0.1f, false);

		Assert.Equal("Intro", Host.Screen(gameManager));
		Assert.Empty(Find<PlayManager>());
	}


	[Theory]
	[InlineData("space")]
	[InlineData("pad-a")]
	public void SpaceOrGamepadAStartsARound(string key)
	{
		StartRound(key, false);

		Assert.Equal("Play", Host.Screen(gameManager));
		Assert.Empty(Find<IntroManager>());
		// Only the four boundaries are solid boxes without a body: walkers have bodies and pickups
		// are triggers.
		Assert.Equal(4, Find<BoxCollider2D>().Count(box => !box.isTrigger && box.GetComponent<Rigidbody2D>() == null));
		Assert.Single(Find<FluidField>());
		Assert.Single(Find<InfectionMeter>());
		Assert.False(gameManager.playManager.infectedMessage.activeSelf || gameManager.playManager.immuneMessage.activeSelf);
	}


	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void EscapeQuitsAndTearsDownTheScreen(bool inRound)
	{
		if (inRound)
		{
			StartRound("space", false);
		}
		Run(0.02f, false);
		Run(0.02f, false, "escape");

		Assert.True(Application.quitRequested);
		Assert.Equal("End", Host.Screen(gameManager));
		Assert.Empty(Find<PlayerController>());
	}


	[Fact]
	public void ArrowsAndStickWalkThePlayerWithinTheWalls()
	{
		PlayerController player = StartRound("space", true);
		HashSet<Sprite> frames = new HashSet<Sprite>();
		for (int i = 0; i < 50; i++)
		{
			Run(0.02f, true, "right");
			// Two distinct sprites over one second of walking means the walk cycles through both
			// player frames.
			frames.Add(player.spriteRenderer.sprite);
		}
		Assert.True(player.body.position.x > 1.0f);
		Assert.False(player.spriteRenderer.flipX);
		Assert.Equal(2, frames.Count);
		Assert.True(Find<FluidField>().Single().GetVelocity(player.body.position).x > 0.0f);

		Run(5.0f, true, "right");
		// The right wall is centred at 9.4 and is 1 wide, so its inner face is at 8.9; the
		// player's box is 0.6 wide, so the player stops at 8.6.
		Assert.Equal(8.9f - 0.3f, player.body.position.x, 0.01f);

		Run(1.0f, true, "left");
		Assert.True(player.spriteRenderer.flipX);

		// The stick and the arrows together are no faster than one of them.
		Run(2.0f, true);
		// The idle seconds let drag slow the last walk: with drag 2 the velocity is divided by
		// 1.04 each step, about 50 times over 100 steps.
		float y = player.body.position.y;
		Run(0.5f, true, "stick=0,1");
		float stickWalk = player.body.position.y - y;
		Run(2.0f, true);
		y = player.body.position.y;
		Run(0.5f, true, "stick=0,1", "up");
		Assert.True(stickWalk > 0.5f);
		Assert.Equal(stickWalk, player.body.position.y - y, 0.05f);
	}


	[Fact]
	public void AirCarriesDensityDownstreamAndFades()
	{
		StartRound("space", true);
		FluidField fluidField = Find<FluidField>().Single();
		Vector2 point = new Vector2(-4.0f, -2.0f);
		fluidField.SetVelocity(point, new Vector2(5.0f, 0.0f), 0.5f, 100.0f, 1.0f);
		Run(0.02f, true);
		Assert.True(fluidField.GetDensity(point) > 0.0f);
		Texture2D texture = fluidField.fluidMaterial.mainTexture;
		// Index i is pixel (i % 160, i / 160) of the 160 by 90 texture; any pixel with some alpha
		// shows the density was drawn.
		Assert.Contains(Enumerable.Range(0, 160 * 90), i => texture.GetPixel(i % 160, i / 160).a > 0.0f);

		Run(0.5f, true);
		// Half a second later, density has moved 1.5 units along +x, the pushed direction, while 1
		// unit behind the point is still zero.
		Assert.True(fluidField.GetDensity(point + new Vector2(1.5f, 0.0f)) > 0.05f);
		Assert.Equal(0.0f, fluidField.GetDensity(point - new Vector2(1.0f, 0.0f)));

		Run(3.0f, true);
		Assert.Equal(0.0f, fluidField.GetDensity(point + new Vector2(1.5f, 0.0f)));
	}


	[Fact]
	public void WavesBringEnemiesAndPickupsOnSchedule()
	{
		StartRound("space", true);
		List<int> enemyPhases = new List<int>();
		Dictionary<Powerup, int> pickupPhases = new Dictionary<Powerup, int>();
		for (int i = 0; i < 166 * 50; i++)
		{
			// A phase is 15 s of play: at playTime 31, floor(31 / 15) gives 2. Enemies that the
			// previous step switched off get the phase read here; 166 s covers phases 0 to 11.
			int phase = Mathf.FloorToInt(gameManager.playManager.playTime / 15.0f);
			enemyPhases.AddRange(Enumerable.Repeat(phase, enemies.Count - enemyPhases.Count));
			foreach (Powerup powerup in Find<Powerup>().Where(powerup => !pickupPhases.ContainsKey(powerup)))
			{
				pickupPhases[powerup] = phase;
			}
			// Against the right wall, where no pickup lands.
			Run(0.02f, true, "right");
		}

		// Each enemy is one entry, so this asks for exactly one enemy in each of phases 0 to 3, 7
		// and 8.
		Assert.Equal(new[] { 0, 1, 2, 3, 7, 8 }, enemyPhases);
		Assert.Equal(new[] { 2, 7 }, pickupPhases.Where(pair => pair.Key.powerupClass == Powerup.e_PowerupClass.Mask).Select(pair => pair.Value));
		Assert.Equal(new[] { 4, 5, 6, 9, 10 }, pickupPhases.Where(pair => pair.Key.powerupClass == Powerup.e_PowerupClass.Vaccine).Select(pair => pair.Value));
	}


	[Fact]
	public void AnEnemyCoughsDenseAirTowardThePlayerAndPlaysOneSlogan()
	{
		PlayerController player = StartRound("space", false);
		// Up to 15 s, stopping on the first step whose output holds a cough line.
		for (int i = 0; i < 15 * 50 && !output.ToString().Contains("sound cough"); i++)
		{
			Run(0.02f, false);
		}
		Vector2 enemy = Find<TokkiesController>().Single().body.position;
		// The unit direction from the enemy to the player as the cough starts; density is then
		// read 1 unit ahead of the enemy and 1 unit behind it.
		Vector2 ahead = (player.body.position - enemy).normalized;
		Run(0.2f, false);

		Assert.True(Find<FluidField>().Single().GetDensity(enemy + ahead * 1.0f) > 0.5f);
		Assert.Equal(0.0f, Find<FluidField>().Single().GetDensity(enemy - ahead * 1.0f));
		Assert.Single(output.ToString().Split('\n'), line => line.Contains("sound slogan"));
	}


	[Fact]
	public void DenseAirInfectsAndCleanAirHealsUntilInfected()
	{
		PlayerController player = StartRound("space", true);
		Cough(player.body.position);
		Run(1.0f, true);
		float infection = player.infectionLevel;
		Assert.True(infection > 0.0f);

		// Three seconds left and one idle second take the player out of the dense air, where
		// infection must fall.
		Run(3.0f, true, "left");
		Run(1.0f, true);
		Assert.True(Find<FluidField>().Single().GetDensity(player.body.position) < 0.001f);
		Assert.True(player.infectionLevel < infection);

		// At most 20 coughs, half a second apart, so the loop ends even if the player never
		// becomes infected.
		for (int i = 0; i < 20 && !player.infected; i++)
		{
			Cough(player.body.position);
			Run(0.5f, true);
		}
		Assert.True(player.infected);

		// Once infected, the level stays however clean the air.
		Run(3.0f, true, "right");
		Run(1.0f, true);
		Assert.True(Find<FluidField>().Single().GetDensity(player.body.position) < 0.001f);
		Assert.Equal(1.0f, player.infectionLevel);
	}


	[Fact]
	public void WalkingOntoAMaskEatsItButAnEnemyPassesOverIt()
	{
		PlayerController player = StartRound("space", true);
		Powerup mask = WaitFor(Powerup.e_PowerupClass.Mask);
		// The last enemy that was switched off is revived on top of the mask; both boxes are
		// triggers, yet five steps without calm must leave the mask in place.
		TokkiesController enemy = enemies.Last();
		enemy.gameObject.SetActive(true);
		enemy.transform.position = mask.transform.position;
		Run(0.1f, false);
		Assert.Contains(mask, Find<Powerup>());

		WalkOnto(player, mask);

		Assert.DoesNotContain(mask, Find<Powerup>());
		Assert.Equal(0.15f, player.immunityFactor, 0.001f);
		Assert.Contains("sound pickup", output.ToString());
	}


	[Fact]
	public void TheMeterFillsToTheInfectionAndWidensWithImmunity()
	{
		PlayerController player = StartRound("space", true);
		// Cough until infection reaches 0.5, at most 20 times, then eat a mask directly so the
		// next step redraws the meter.
		for (int i = 0; i < 20 && player.infectionLevel < 0.5f; i++)
		{
			Cough(player.body.position);
			Run(0.5f, true);
		}
		player.EatPowerup(Powerup.e_PowerupClass.Mask);
		Run(0.02f, true);

		InfectionMeter infectionMeter = Find<InfectionMeter>().Single();
		Texture2D texture = infectionMeter.infectionMeterMaterial.mainTexture;
		// Row 5 of the 256-wide meter texture, where alpha of 0.5 or more counts as filled: at
		// infection 0.5 that is about 128 pixels, give or take one.
		int filled = Enumerable.Range(0, 256).Count(x => texture.GetPixel(x, 5).a >= 0.5f);
		Assert.True(player.infectionLevel > 0.1f);
		Assert.InRange(filled, player.infectionLevel * 256 - 1, player.infectionLevel * 256 + 1);
		// Each pointer sits 4.25 from the centre plus 4 times the immunity factor: 4.25 + 4 × 0.15
		// = 4.85 on each side.
		Assert.Equal(-4.25f - 4.0f * 0.15f, infectionMeter.leftPointer.transform.localPosition.x, 0.001f);
		Assert.Equal(4.25f + 4.0f * 0.15f, infectionMeter.rightPointer.transform.localPosition.x, 0.001f);
	}


	[Fact]
	public void InfectionShowsTheMessageThenTheLoseScreenAndSpaceStartsAFreshRound()
	{
		PlayerController player = StartRound("space", false);
		for (int i = 0; i < 30 * 50 && !player.infected; i++)
		{
			Run(0.02f, false);
		}
		Run(0.1f, false);
		Assert.True(gameManager.playManager.infectedMessage.activeSelf);
		// 4.8 s after infection the round still shows; by 5.2 s the lose screen has replaced it.
		Run(4.7f, false);
		Assert.Equal("Play", Host.Screen(gameManager));
		Run(0.4f, false);
		Assert.Equal("Lose", Host.Screen(gameManager));

		Run(0.1f, false, "space");
		Run(0.1f, false);
		player = Find<PlayerController>().Single();
		Assert.Equal("Play", Host.Screen(gameManager));
		Assert.Equal(0.0f, player.infectionLevel);
		Assert.False(gameManager.playManager.infectedMessage.activeSelf);
		Assert.True(gameManager.playManager.playTime < 1.0f);
	}


	[Fact]
	public void TwoVaccinesStopTheIntakeAndLeadToTheWinScreen()
	{
		PlayerController player = StartRound("space", true);
		WalkOnto(player, WaitFor(Powerup.e_PowerupClass.Vaccine));
		WalkOnto(player, WaitFor(Powerup.e_PowerupClass.Vaccine));
		Assert.Equal(2, player.vaccinesTaken);
		Assert.True(gameManager.playManager.immuneMessage.activeSelf);

		Cough(player.body.position);
		Run(1.0f, true);
		Assert.Equal(0.0f, player.infectionLevel);
		Run(3.8f, true);
		Assert.Equal("Play", Host.Screen(gameManager));
		Run(0.4f, true);
		Assert.Equal("Win", Host.Screen(gameManager));
	}


	[Fact]
	public void ImmunityAndInfectionStayWithinZeroAndOne()
	{
		PlayerController player = StartRound("space", true);
		for (int i = 0; i < 10; i++)
		{
			// One mask gives 0.15, so ten would come to 1.5 if simply added; the factor must end
			// at exactly 1.0.
			player.EatPowerup(Powerup.e_PowerupClass.Mask);
		}

		Assert.Equal(1.0f, player.immunityFactor);
		Assert.Equal(0.0f, player.infectionLevel);
	}
}
