// The host's part, which Unity's scene and player do: builds the scene that the scripts expect and
// runs the stand-in's player loop on keys held from standard input. Art and sounds are blank named
// placeholders.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;


public static class Host
{
	/// <summary>
	/// Each line of standard input is "&lt;seconds&gt; [key ...]": those keys are held for that many
	/// seconds of game time, and nothing else. Prints the screen once per game second, and a last
	/// line when the game quits.
	/// </summary>
	public static void Main()
	{
		GameManager gameManager = BuildScene();
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				continue;
			}
			Hold(words.Skip(1).ToArray());
			int steps = (int)Math.Round(float.Parse(words[0], CultureInfo.InvariantCulture) / Time.fixedDeltaTime);
			for (int i = 0; i < steps && !Application.quitRequested; i++)
			{
				PlayerLoop.Step();
				if (Application.quitRequested || Time.frameCount % 50 == 0)
				{
					Console.WriteLine(Report(gameManager));
				}
			}
		}
	}


	/// <summary>
	/// Builds a fresh scene: "GameManager" with its prefabs, which sit under one inactive root so
	/// their scripts never run, and the two message objects.
	/// </summary>
	public static GameManager BuildScene()
	{
		PlayerLoop.Reset();
		Transform prefabs = new GameObject("Prefabs").transform;
		prefabs.gameObject.SetActive(false);

		GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
		gameManager.introManagerPrefab = Make("IntroManager", prefabs).AddComponent<IntroManager>();
		gameManager.endWellManagerPrefab = Make("EndWellManager", prefabs).AddComponent<EndWellManager>();
		gameManager.endBadManagerPrefab = Make("EndBadManager", prefabs).AddComponent<EndBadManager>();

		PlayManager playManager = Make("PlayManager", prefabs).AddComponent<PlayManager>();
		playManager.gameObject.AddComponent<AudioSource>();
		playManager.pickupPowerup = new AudioClip { name = "pickup" };
		playManager.infectedMessage = new GameObject("Infected");
		playManager.immuneMessage = new GameObject("Immune");
		playManager.infectedMessage.SetActive(false);
		playManager.immuneMessage.SetActive(false);
		gameManager.playManagerPrefab = playManager;

		// The arena is the view of a 16:9 camera of orthographic size 5, closed just outside it.
		playManager.boundaries[0] = Box(Make("WallTop", prefabs), new Vector2(0.0f, 5.5f), new Vector2(19.8f, 1.0f), false);
		playManager.boundaries[1] = Box(Make("WallBottom", prefabs), new Vector2(0.0f, -5.5f), new Vector2(19.8f, 1.0f), false);
		playManager.boundaries[2] = Box(Make("WallLeft", prefabs), new Vector2(-9.4f, 0.0f), new Vector2(1.0f, 12.0f), false);
		playManager.boundaries[3] = Box(Make("WallRight", prefabs), new Vector2(9.4f, 0.0f), new Vector2(1.0f, 12.0f), false);

		FluidField fluidField = Make("FluidField", prefabs).AddComponent<FluidField>();
		fluidField.transform.localScale = new Vector3(17.8f, 10.0f, 1.0f);
		fluidField.fluidMaterial = new Material { name = "fluid" };
		playManager.fluidFieldPrefab = fluidField;

		PlayerController player = Make("Player", prefabs).AddComponent<PlayerController>();
		player.spriteRenderer = player.gameObject.AddComponent<SpriteRenderer>();
		player.playerSprite = Placeholders<Sprite>("player", 2);
		player.body = Walker(player.gameObject, new Vector2(0.6f, 0.9f), false);
		playManager.playerPrefab = player;

		// The enemy's box is a trigger: it walks in from (0, 7) through the wall and passes through
		// pickups.
		TokkiesController enemy = Make("Enemy", prefabs).AddComponent<TokkiesController>();
		enemy.audioSource = enemy.gameObject.AddComponent<AudioSource>();
		enemy.coughSounds = Placeholders<AudioClip>("cough", 6);
		enemy.slogans = Placeholders<AudioClip>("slogan", 14);
		enemy.spriteRenderer = enemy.gameObject.AddComponent<SpriteRenderer>();
		enemy.tokkiesSprite = Placeholders<Sprite>("enemy", 2);
		enemy.body = Walker(enemy.gameObject, new Vector2(0.8f, 1.0f), true);
		playManager.tokkieEnemyPrefab = enemy;

		playManager.maskPrefab = Make("Mask", prefabs).AddComponent<Powerup>();
		playManager.maskPrefab.powerupClass = Powerup.e_PowerupClass.Mask;
		playManager.vaccinePrefab = Make("Vaccine", prefabs).AddComponent<Powerup>();
		playManager.vaccinePrefab.powerupClass = Powerup.e_PowerupClass.Vaccine;
		Box(playManager.maskPrefab.gameObject, default, new Vector2(0.6f, 0.6f), true);
		Box(playManager.vaccinePrefab.gameObject, default, new Vector2(0.6f, 0.6f), true);

		InfectionMeter infectionMeter = Make("InfectionMeter", prefabs).AddComponent<InfectionMeter>();
		infectionMeter.infectionMeterMaterial = new Material { name = "infection meter" };
		infectionMeter.leftPointer = Make("LeftPointer", infectionMeter.transform);
		infectionMeter.rightPointer = Make("RightPointer", infectionMeter.transform);
		infectionMeter.meterMeshTransform = Make("Mesh", infectionMeter.transform).transform;
		playManager.infectionMeterPrefab = infectionMeter;
		return gameManager;
	}


	/// <summary>
	/// Holds these keys and releases all others: space, escape, left, right, up, down, pad-a and
	/// stick=&lt;x&gt;,&lt;y&gt;; pad-a or stick plugs in a gamepad.
	/// </summary>
	public static void Hold(params string[] keys)
	{
		Keyboard.current.spaceKey.isPressed = keys.Contains("space");
		Keyboard.current.escapeKey.isPressed = keys.Contains("escape");
		Keyboard.current.leftArrowKey.isPressed = keys.Contains("left");
		Keyboard.current.rightArrowKey.isPressed = keys.Contains("right");
		Keyboard.current.upArrowKey.isPressed = keys.Contains("up");
		Keyboard.current.downArrowKey.isPressed = keys.Contains("down");
		string stick = keys.FirstOrDefault(key => key.StartsWith("stick="));
		if (Gamepad.current == null && (stick != null || keys.Contains("pad-a")))
		{
			Gamepad.current = new Gamepad();
		}
		if (Gamepad.current != null)
		{
			Gamepad.current.aButton.isPressed = keys.Contains("pad-a");
			float[] value = stick?.Substring("stick=".Length).Split(',').Select(number => float.Parse(number, CultureInfo.InvariantCulture)).ToArray();
			Gamepad.current.leftStick.value = value == null ? default : new Vector2(value[0], value[1]);
		}
	}


	/// <summary>
	/// What the player sees: the screen and, in play, the player's state and what is in the arena.
	/// </summary>
	public static string Report(GameManager gameManager)
	{
		string report = FormattableString.Invariant($"t={Time.time:0.##} {Screen(gameManager)}");
		PlayerController player = UnityEngine.Object.FindObjectsOfType<PlayerController>().FirstOrDefault();
		if (gameManager.playManager == null || player == null)
		{
			return report;
		}
		PlayManager playManager = gameManager.playManager;
		float air = UnityEngine.Object.FindObjectsOfType<FluidField>()[0].GetDensity(player.body.position);
		string message = playManager.infectedMessage.activeSelf ? "infected" : playManager.immuneMessage.activeSelf ? "immune" : "-";
		return report + FormattableString.Invariant(
			$" player=({player.body.position.x:0.00},{player.body.position.y:0.00}) air={air:0.000} infection={player.infectionLevel:0.000} immunity={player.immunityFactor:0.00} vaccines={player.vaccinesTaken} enemies={UnityEngine.Object.FindObjectsOfType<TokkiesController>().Length} pickups={UnityEngine.Object.FindObjectsOfType<Powerup>().Length} message={message}");
	}


	/// <summary>
	/// Intro, Play, Win or Lose, from the screen objects the game has made; End once none is left.
	/// </summary>
	public static string Screen(GameManager gameManager)
	{
		if (gameManager.playManager != null)
		{
			return "Play";
		}
		if (UnityEngine.Object.FindObjectsOfType<IntroManager>().Length > 0)
		{
			return "Intro";
		}
		if (UnityEngine.Object.FindObjectsOfType<EndWellManager>().Length > 0)
		{
			return "Win";
		}
		return UnityEngine.Object.FindObjectsOfType<EndBadManager>().Length > 0 ? "Lose" : "End";
	}


	static GameObject Make(string name, Transform parent)
	{
		GameObject gameObject = new GameObject(name);
		gameObject.transform.SetParent(parent);
		return gameObject;
	}


	static BoxCollider2D Box(GameObject gameObject, Vector2 position, Vector2 size, bool isTrigger)
	{
		BoxCollider2D box = gameObject.AddComponent<BoxCollider2D>();
		gameObject.transform.localPosition = position;
		box.size = size;
		box.isTrigger = isTrigger;
		return box;
	}


	/// <summary>
	/// A body with a box that drifts with the air and stirs it; its drag gives a walk of a few
	/// units a second.
	/// </summary>
	static Rigidbody2D Walker(GameObject gameObject, Vector2 size, bool isTrigger)
	{
		Box(gameObject, default, size, isTrigger);
		gameObject.AddComponent<FluidFieldSubject>();
		gameObject.AddComponent<FluidFieldActor>();
		Rigidbody2D body = gameObject.AddComponent<Rigidbody2D>();
		body.drag = 2.0f;
		return body;
	}


	static T[] Placeholders<T>(string name, int count) where T : UnityEngine.Object, new()
	{
		return Enumerable.Range(1, count).Select(i => new T { name = name + " " + i }).ToArray();
	}
}
