/*
 * Instantiated by GameManager for the Intro state; each physics step, gamepad A or Space asks to
 * switch to Play.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;


public class IntroManager : MonoBehaviour
{
	[NonSerialized] public GameManager gameManager;

    private void FixedUpdate()
    {
		if ((Gamepad.current != null && Gamepad.current.aButton.isPressed) || Keyboard.current.spaceKey.isPressed)
		{
			gameManager.SetGameState(GameManager.e_GameState.Play);
		}
    }
}
