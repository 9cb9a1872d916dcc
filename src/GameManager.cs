/*
 * Runs the game's state machine. SetGameState tears down the objects owned by the current state,
 * then creates the ones for the new state and hands each its GameManager so it can request the
 * next change. Start seeds Unity's random generator and enters Intro, and holding Escape on any
 * physics step requests End, which quits.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;


public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Seeded from the tick count so each run gets a different sequence.
	/// </summary>
	public System.Random dotNetRandomGenerator = new System.Random(Environment.TickCount);

	public enum e_GameState
	{
		None,
		Intro,
		Play,
		Win,
		Lose,
		End
	}
	/// <summary>
	/// Starts as None, so the first SetGameState has nothing to tear down.
	/// </summary>
	private e_GameState gameState;

	public IntroManager introManagerPrefab;
	private IntroManager introManager;
	public EndWellManager endWellManagerPrefab;
	private EndWellManager endWellManager;
	public EndBadManager endBadManagerPrefab;
	private EndBadManager endBadManager;

	private GameObject playContainer;
	public PlayManager playManagerPrefab;
	[HideInInspector] public PlayManager playManager { get; private set; }


	private void Start()
	{
		UnityEngine.Random.InitState(Environment.TickCount);
		SetGameState(e_GameState.Intro);
	}


	private void FixedUpdate()
	{
		if (Keyboard.current.escapeKey.isPressed)
		{
			SetGameState(e_GameState.End);
		}
	}


	public void SetGameState(e_GameState newState)
	{
		// Repeat requests for the current state are ignored, so a key held across many physics
		// steps triggers only one transition.
		if (gameState != newState)
		{
			switch (gameState)
			{
				case e_GameState.Intro:
					{
						Destroy(introManager.gameObject);
						introManager = null;
					}
					break;

				case e_GameState.Play:
					{
						// Destroying the container also destroys the PlayManager and every other
						// object parented under it.
						Destroy(playContainer);
						playContainer = null;
						playManager = null;
					}
					break;

				case e_GameState.Win:
					{
						Destroy(endWellManager.gameObject);
						endWellManager = null;
					}
					break;

				case e_GameState.Lose:
					{
						Destroy(endBadManager.gameObject);
						endBadManager = null;
					}
					break;
			}

			gameState = newState;

			switch (gameState)
			{
				case e_GameState.Intro:
					{
						introManager = Instantiate(introManagerPrefab);
						introManager.name = "IntroManager";
						introManager.gameManager = this;
					}
					break;

				case e_GameState.Play:
					{
						// Play objects live under a fresh container, so leaving Play can clear
						// them with one Destroy.
						playContainer = new GameObject("Play");
						playManager = Instantiate(playManagerPrefab, playContainer.transform);
						playManager.name = "PlayManager";
						playManager.gameManager = this;
					}
					break;

				case e_GameState.Win:
					{
						endWellManager = Instantiate(endWellManagerPrefab);
						endWellManager.name = "EndWellManager";
						endWellManager.gameManager = this;
					}
					break;

				case e_GameState.Lose:
					{
						endBadManager = Instantiate(endBadManagerPrefab);
						endBadManager.name = "EndBadManager";
						endBadManager.gameManager = this;
					}
					break;

				case e_GameState.End:
					{
						Application.Quit();
					}
					break;
			}
		}
	}
}
