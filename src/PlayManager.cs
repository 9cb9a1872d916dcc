/*
 * Runs one round of play. Start builds the boundaries, fluid field, player, infection meter and an
 * enemy container, and wires each spawned object to the shared field, player and game manager.
 * gameManager is read there, so it must be set beforehand. FixedUpdate advances playTime and steps
 * to a new phase every 15 seconds, and each phase spawns tokkies, masks or vaccines on a fixed
 * schedule. Once the player is infected or has taken two vaccines, a message shows and a timer
 * runs. After five seconds the game manager is told of the loss or the win.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayManager : MonoBehaviour
{
	[NonSerialized]
	public GameManager gameManager;
	public BoxCollider2D[] boundaries = new BoxCollider2D[4];
	PlayerController[] players = new PlayerController[1];
	public PlayerController playerPrefab;
	public TokkiesController tokkieEnemyPrefab;
	public FluidField fluidFieldPrefab;
	public InfectionMeter infectionMeterPrefab;
	public GameObject infectedMessage;
	public GameObject immuneMessage;
	FluidField fluidField;
	InfectionMeter infectionMeter;
	GameObject enemyContainer;
	public Powerup maskPrefab;
	public Powerup vaccinePrefab;
	public AudioClip pickupPowerup;


	int gamePhase;
	const float gamePhaseDuration = 15.0f;
	public float playTime {get; private set;}
	float endGameTimer;

	void Start()
	{
		// Starting at -1 makes the first FixedUpdate, where playTime/15 floors to 0, run phase 0
		// at once.
		gamePhase = -1;
		endGameTimer = 0.0f;
		// Reads boundaries 0 to 3, so the array needs at least four entries; the copies are
		// parented under this object.
		for(int i = 0; i < 4; i++)
		{
			Instantiate(boundaries[i], transform);
		}

		fluidField = Instantiate(fluidFieldPrefab, transform);
		fluidField.gameManager = gameManager;

		players[0] = Instantiate(playerPrefab, transform);
		players[0].gameManager = gameManager;
		players[0].fluidField = fluidField;
		// The player and every tokkie get this same FluidField on both their subject and actor
		// components, so all of them act on one field instance.
		players[0].GetComponent<FluidFieldSubject>().fluidField = fluidField;
		players[0].GetComponent<FluidFieldActor>().fluidField = fluidField;
		
		infectedMessage.SetActive(false);
		immuneMessage.SetActive(false);

		infectionMeter = Instantiate(infectionMeterPrefab, transform);
		infectionMeter.player = players[0];

		enemyContainer = new GameObject("Enemies");
		enemyContainer.transform.SetParent(transform);
	}

    void FixedUpdate()
    {
    	playTime += Time.fixedDeltaTime;
    	// Phase index is floor(playTime / 15); for example, playTime 31 gives phase 2. gamePhase
    	// advances by only one per call, so each phase's spawns run exactly once.
    	int newGamePhase = Mathf.FloorToInt(playTime / gamePhaseDuration);
    	if(newGamePhase > gamePhase)
    	{
    		gamePhase += 1;
    		InitGamePhase();
    	}

    	// end game when immune or infected
    	if(players[0].infected)
    	{
    		infectedMessage.SetActive(true);
    		// The timer accumulates while either condition holds; if both hold, it advances twice
    		// per step.
    		endGameTimer += Time.fixedDeltaTime;
    	}
    	if(players[0].vaccinesTaken >= 2)
    	{
    		immuneMessage.SetActive(true);
    		endGameTimer += Time.fixedDeltaTime;
    	}
    	if(endGameTimer > 5.0f)
    	{
    		// Infection is checked first, so it decides the outcome when both conditions are true.
    		if(players[0].infected)
    		{
    			gameManager.SetGameState(GameManager.e_GameState.Lose);
    		}
    		else if(players[0].vaccinesTaken >= 2) 
    		{
    			gameManager.SetGameState(GameManager.e_GameState.Win);
    		}
    	}
    }
    /// <summary>
    /// Phases 0 to 10 follow a fixed schedule: six tokkies, two masks and five vaccines in total,
    /// and later phases spawn nothing. Tokkies enter at (0, 7), and powerups land at a random point
    /// with x in -8..8 and y in -4..4.
    /// </summary>
    void InitGamePhase()
    {
    	switch(gamePhase)
    	{
    	case 0:
    		SpawnTokkie(new Vector2(0, 7));
    		break;
    	case 1:
    		SpawnTokkie(new Vector2(0, 7));
    		break;
    	case 2:
    		SpawnTokkie(new Vector2(0, 7));
    		SpawnMask(new Vector2(UnityEngine.Random.Range(-8.0f, 8.0f), UnityEngine.Random.Range(-4.0f, 4.0f)));
    		break;
    	case 3:
    		SpawnTokkie(new Vector2(0, 7));
    		break;
    	case 4:
    		SpawnVaccine(new Vector2(UnityEngine.Random.Range(-8.0f, 8.0f), UnityEngine.Random.Range(-4.0f, 4.0f)));
    		break;
    	case 5:
    		SpawnVaccine(new Vector2(UnityEngine.Random.Range(-8.0f, 8.0f), UnityEngine.Random.Range(-4.0f, 4.0f)));
    		break;
    	case 6:
    		SpawnVaccine(new Vector2(UnityEngine.Random.Range(-8.0f, 8.0f), UnityEngine.Random.Range(-4.0f, 4.0f)));
    		break;
    	case 7:
    		SpawnTokkie(new Vector2(0, 7));
    		SpawnMask(new Vector2(UnityEngine.Random.Range(-8.0f, 8.0f), UnityEngine.Random.Range(-4.0f, 4.0f)));
    		break;
    	case 8:
    		SpawnTokkie(new Vector2(0, 7));
    		break;
    	case 9:
    		SpawnVaccine(new Vector2(UnityEngine.Random.Range(-8.0f, 8.0f), UnityEngine.Random.Range(-4.0f, 4.0f)));
    		break;
    	case 10:
    		SpawnVaccine(new Vector2(UnityEngine.Random.Range(-8.0f, 8.0f), UnityEngine.Random.Range(-4.0f, 4.0f)));
    		break;
    	}
    }
    void SpawnTokkie(in Vector2 initialPosition)
    {
    	// Each tokkie goes under the Enemies container and receives the shared field, the player
    	// and this manager, whose playTime drives its movement and firing.
    	TokkiesController enemy = Instantiate(tokkieEnemyPrefab, initialPosition, Quaternion.identity, enemyContainer.transform);
		enemy.gameManager = gameManager;
		enemy.playManager = this;
		enemy.fluidField = fluidField;
		enemy.player = players[0];
		// The offset grows with the phase, for example 3.4 in phase 2, so tokkies from different
		// phases follow shifted paths and fire at different times.
		enemy.randomOffset = gamePhase * 1.7f;
		enemy.GetComponent<FluidFieldSubject>().fluidField = fluidField;
		enemy.GetComponent<FluidFieldActor>().fluidField = fluidField;
    }
    void SpawnMask(in Vector2 position)
    {
    	// Powerups keep a reference to this manager so a pickup can call PlayPowerupSound.
    	Powerup powerup = Instantiate(maskPrefab, position, Quaternion.identity, transform);
    	powerup.playManager = this;
    	powerup.player = players[0];
    }
    void SpawnVaccine(in Vector2 position)
    {
    	Powerup powerup = Instantiate(vaccinePrefab, position, Quaternion.identity, transform);
    	powerup.playManager = this;
    	powerup.player = players[0];
    }
    public void PlayPowerupSound()
    {
    	// Needs an AudioSource on this object; the pickup clip plays at 0.3 volume scale.
    	GetComponent<AudioSource>().PlayOneShot(pickupPowerup, 0.3f);
    }
}
