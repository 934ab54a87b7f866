/*
 * Crawls a bug toward the player's transform at crawlSpeed every frame. Within 1 unit it deducts
 * damageWhenHittingPlayer from the player's power and destroys itself, and it is also destroyed as
 * soon as its Enemy health reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class LavaBugBehaviour : MonoBehaviour
{
	public float crawlSpeed					= 2;
	public float animationSpeed				= 1;
	public int damageWhenHittingPlayer		= 5;
	
	private Enemy		enemyScript;
	
	
	void Start () 
	{
		enemyScript = GetComponent<Enemy>();
		animation["walk"].layer = 1;
		animation["walk"].speed = animationSpeed;
		transform.LookAt(enemyScript.playerTransform);
		animation.Play("walk");
		StartCoroutine(DoMonitorHealth());
	}
	
	private IEnumerator DoMonitorHealth()
	{
		while (enemyScript.health > 0)
		{
			transform.LookAt(enemyScript.playerTransform);
			transform.Translate(Vector3.forward * crawlSpeed * Time.deltaTime);
			if (Vector3.Distance(transform.position, enemyScript.playerTransform.position) < 1)
			{
				enemyScript.playerWeaponController.AddPower(-damageWhenHittingPlayer);
				Destroy(gameObject);
			}
			yield return new WaitForEndOfFrame();
		}
		Destroy(gameObject);
		yield return null;
	}
}
