/*
 * A pickup that, when the player's collider enters its trigger, applies its mask or vaccine
 * effect, plays the pickup sound and destroys itself; any other collider is ignored.
 */
using System;
using UnityEngine;

public class Powerup : MonoBehaviour
{
	[NonSerialized]
	public PlayManager playManager;
	[NonSerialized]
	public PlayerController player;
	public enum e_PowerupClass
	{
		Mask,
		Vaccine
	};
	public e_PowerupClass powerupClass;

    public void OnTriggerEnter2D(Collider2D collider)
    {
    	if(collider.gameObject == player.gameObject)
    	{
    		player.EatPowerup(powerupClass);
    		playManager.PlayPowerupSound();
    		Destroy(gameObject);
    	}
    }
}
