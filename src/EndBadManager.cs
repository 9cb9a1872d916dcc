/*
 * Instantiated by GameManager for the Lose state; each physics step, gamepad A or Space restarts
 * Play, and Escape asks to end.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;


public class EndBadManager : MonoBehaviour
{
	[NonSerialized] public GameManager gameManager;


	private void FixedUpdate()
	{
		if ((Gamepad.current != null && Gamepad.current.aButton.isPressed) || Keyboard.current.spaceKey.isPressed)
		{
			gameManager.SetGameState(GameManager.e_GameState.Play);
		}
		else if (Keyboard.current.escapeKey.isPressed)
		{
			gameManager.SetGameState(GameManager.e_GameState.End);
		}
	}
}
