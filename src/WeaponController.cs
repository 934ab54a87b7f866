/* OblitInk Barrage - WeaponController.cs */

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

//Controls shooting, blocking, melee, and health
public class WeaponController : MonoBehaviour
{
	public GameObject[] weaponPrefabs;
	public Vector3 positionToFireFrom=new Vector3(-0.05f,1.1f,0.6f);
	public float weaponReloadTime=0.3f;
	public ShurikenType currentShuriken;
	public float slashDistance=3f;
	[NonSerialized]
	public bool canSlash=true;
	public int slashDamage=5;
	public int maxDefenseWithoutShurikenPower=2; //Number of attempted hits while BOTH armour and shuriken power are all gone
	[NonSerialized]
	public bool canShoot=false;
	[NonSerialized]
	public bool canBlock=false;
	[NonSerialized]
	public bool blocking=false;
	[NonSerialized]
	public int consecutiveHits;
	[NonSerialized]
	public int blockedHits=0;
	/// <summary>
	/// Every layer except layer 9 is hit by the aim raycast.
	/// </summary>
	int raycastLayerMask=~(1<<9);
	int currentWeapon; //Currently loaded shuriken
	int healthlessHits;
	bool weaponReloaded=true;
	Vector3 screenCenter;
	RaycastHit rayData=new RaycastHit();
	MovementController movementScript;
	Projectile tempProjectile;  //Cache projectiles
	
	void Start()
	{
		//Cache component references
		movementScript=GetComponent<MovementController>();
		
		//Determine the target point
		screenCenter=new Vector3(Screen.width/2,Screen.height/2,100);
		
		//Calculate the starting power level
		AddPower(0);
	}

	//Shoot the selected weapon if available
	public void Shoot()
	{
		if (weaponReloaded && canShoot && !blocking)
		{			
			//Draw raycast (toward screen center) and determine the target position
			if (Physics.Raycast(Camera.main.ScreenPointToRay(screenCenter),out rayData,500,raycastLayerMask))
			{
				//Use ray data to determine how close we are to target
				if ((canSlash==true && rayData.distance<=slashDistance && rayData.transform.GetComponent<Enemy>()!=null))
				{
					//We're close enough for a melee cut, which plays its own animation and reload
					Slash();
					return;
				}
				else
				{
					//We actually hit something so make the weapon target the spot
					GameObject newProjectile=Instantiate(weaponPrefabs[currentWeapon],transform.TransformPoint(positionToFireFrom),Quaternion.identity) as GameObject;
					tempProjectile=newProjectile.GetComponent<Projectile>();
					tempProjectile.targetPoint=rayData.point;
					tempProjectile.weaponControllerReference=this;
				}
			}
			else
			{
				//Shoot along the ray into the distance
				GameObject newProjectile=Instantiate(weaponPrefabs[currentWeapon],transform.TransformPoint(positionToFireFrom),Quaternion.identity) as GameObject;
				tempProjectile=newProjectile.GetComponent<Projectile>();
				tempProjectile.targetPoint=Camera.main.ScreenToWorldPoint(screenCenter);
				tempProjectile.weaponControllerReference=this;
			}
			
			movementScript.PlayShootAnimation(weaponReloadTime);
			weaponReloaded=false;
			StartCoroutine(Reload());
		}
	}
	
	//Do a melee action (only possible if close enough to target)
	public void Slash()
	{
		if (weaponReloaded && canShoot && !blocking)
		{
			// Reads the last raycast hit, so this is meaningful only when called from Shoot.
			Enemy tempEnemy=rayData.transform.GetComponent<Enemy>();
				
			if (tempEnemy!=null)
			{
				StartCoroutine(DelayedDamage(tempEnemy,slashDamage,0.2f));
				movementScript.PlaySlashAnimation();
				weaponReloaded=false;
				StartCoroutine(Reload());
			}
		}
	}
	
	//Do a melee block
	public void Block()
	{
		if (!blocking && canBlock)
		{
			StartCoroutine(DoBlock());
		}
	}

	//Choose one of the preloaded prefabs
	public void SwitchWeapon(int newWeapon)
	{
		currentWeapon=newWeapon;
	}
	
	//use a multiplier based on player's current power level to calculate the number of points
	public void AddScore(int plusPoints)
	{
		// Points scale with the power level, so at power 0 hits earn no score.
		PersistentGameData.score+=PersistentGameData.powerLevel*plusPoints;
	}

	//Multiplier increases if the player makes a lot of succesful shots in a row
	public void RegisterHit()
	{
		consecutiveHits++;
		PersistentGameData.hits++;
		
		// Combo points start at the third hit in a row.
		if (consecutiveHits>2)
		{
			PersistentGameData.comboScore+=10;
		}

		// The combo ends if no other hit arrives within one second.
		StartCoroutine(ResetCombo(consecutiveHits,1));
	}
	
	//Store number of missed shots
	public void RegisterMiss()
	{
		//Miss! Reset the combo and add to miss total
		consecutiveHits=0;
		PersistentGameData.misses++;
	}

	//Determine the new power level (increases or decreases the speed of enemy lasers and shurikens)
	public void AddPower(int powerToAdd)
	{
		if (PersistentGameData.playerDead)
			return;

		//We've been hit
		if (powerToAdd<0)
		{
			if (blocking)
			{
				//Player successfully blocked the incoming projectile
				blockedHits++;
				powerToAdd=0;
				FullscreenEffects.reference.ShieldEffect(0.4f,1.5f);
				// A blocked hit returns early, leaving power and healthless hits unchanged.
				return;
			}
			else
			{
				//Break off combo
				consecutiveHits=0;

				//Play the damaged animation
				movementScript.PlayDamagedAnimation();

				//See if this hit will leave player with no power
				if (PersistentGameData.powerLevel+powerToAdd<=0)
				{
					//Add a flash of red to the screen, fading in and out
					FullscreenEffects.reference.HitEffect(0.8f,1.5f);
					
					//Count number of attempted hits when power and armour are all gone
					healthlessHits++;
				
					//Check to see if number of intersected hits while not blocking have all score, shurikens, and health all gone
					if (healthlessHits>maxDefenseWithoutShurikenPower)
					{
						//Flag this fact
						PersistentGameData.playerDead=true;

						//Turn off the GUI
						(GameObject.Find("GUI/Weapons Interface").GetComponent(typeof(WeaponsInterface)) as WeaponsInterface).enabled=false;
					
						//Turn off all player control
						(Camera.main.GetComponent(typeof(CameraControl)) as CameraControl).enabled=false;
						canBlock=false;
						canShoot=false;
					
						//Start death cutscene with slash/stab animation
						movementScript.PlayerIsDead();
					
						//Activate end of level options to restart or go to next level, or quit
						(GameObject.Find("GUI/Round Failed").GetComponent(typeof(RoundFailed)) as RoundFailed).enabled=true;
					}
				}
				else
				{
					//Add a flash of red to the screen, fading in and out
					FullscreenEffects.reference.HitEffect(0.4f,1.5f);
				}
			}
		}
		else
		{
			//Reset "heathless hits"
			healthlessHits=0;
		}
		
		//Update level internally
		PersistentGameData.powerLevel+=powerToAdd;
		
		//Clamp values
		if (PersistentGameData.powerLevel>150)
		{
			PersistentGameData.powerLevel=150;
		}
		else if (PersistentGameData.powerLevel<0)
		{
			PersistentGameData.powerLevel=0;
		}
		
		//Which weapon is active?
		if (PersistentGameData.powerLevel<=50)
		{
			//Metal Shuriken Only
			currentShuriken=ShurikenType.MetalShuriken;
		}
		else if (PersistentGameData.powerLevel>50 && PersistentGameData.powerLevel<=100)
		{
			//Metal and Thunder Shurikens
			currentShuriken=ShurikenType.ThunderShuriken;
		}
		else if (PersistentGameData.powerLevel>100)
		{
			//Metal, Thunder, and Fire Shurikens
			currentShuriken=ShurikenType.FireShuriken;
		}
		
		//Switch to prefab shuriken/projectile corresponding to power level
		SwitchWeapon((int)currentShuriken);
	}

	IEnumerator Reload()
	{
		//Don't allow shooting until reload period is over
		yield return new WaitForSeconds(weaponReloadTime);
		weaponReloaded=true;

		yield return null;
	}
	
	IEnumerator DoBlock()
	{
		blocking=true;
		
		//Block until animation is done
		yield return new WaitForSeconds(movementScript.PlayBlockAnimation());
		blocking=false;
		
		yield return null;
	}
	
	IEnumerator DelayedDamage(Enemy enemyToHit,int damage,float delay)
	{
		//Do a shot after the blade swing has reached its melee point
		yield return new WaitForSeconds(delay);
		enemyToHit.HitDamage(damage);
		
		yield return null;
	}

	//Allow the combo number to increase if the player continues to make lots of shots
	IEnumerator ResetCombo(int lastCombo,float resetDelay)
	{
		//Wait for a "resetDelay" number of seconds
		yield return new WaitForSeconds(resetDelay);
		
		//If player has stopped firing, break off the combo
		if (consecutiveHits==lastCombo)
		{
			consecutiveHits=0;
		}		
	}
}
