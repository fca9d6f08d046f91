/*
 * Tracks the player's health. Hurt subtracts damage and calls Die at zero or below: from 1, three
 * hits of 0.4 leave -0.2 and kill the player.
 */
using UnityEngine;

/// <summary>
/// The player's stickman.
/// </summary>
public class Player : Stickman {
	public static Player instance;
	
	public bool evil;
	public float maxHealth = 1, health = 1;
	public float speedMod = 1;
	public bool dead;
	public DamageSource deathSource;
	
	void Awake(){
		instance = this;
	}
	
	public void Hurt(float damage, DamageSource source){
		health -= damage;
		if(health <= 0)
			Die(source);
	}
	
	public void Die(DamageSource source){
		dead = true;
		deathSource = source;
	}
	
	public void SetIsKinematic(bool on){
		rigidbody.isKinematic = on;
	}
}
