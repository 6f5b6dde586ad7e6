/*
 * Drives a car with a NavMeshAgent toward a set destination and detonates it on arrival, or
 * destroys it once its health runs out. On enable, a Destination path type sends the agent off,
 * and Update watches the remaining distance. When the car is close enough, Update stops the agent
 * and calls Bomber, which damages the car's own ExplosiveObject. After 0.2 seconds BlastForce
 * throws and damages the agents in range and starts GameOver, which shows an alert and ends the
 * player's game a second later. damageHit counts health down, drives the health bar and calls Dead
 * once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CarBlast : MonoBehaviour {
	public enum PathType
	{
		Destination,
		None

	}
	public PathType pathType;
	public LayerMask layer;
	public Transform destination;
	NavMeshAgent agent;
	Animator anim;
	public bool IsMoving;

	public float stoppingDistance;
	AudioSource audioSource;

	public Image HealthBar;
	public float blastRadius=5;
	public float blastForce=1;
	public float Health=50;
	public float currentHealth=50;
	public bool dead;
	void OnEnable()
	{
		agent=gameObject.GetComponent<NavMeshAgent>();
		anim=gameObject.GetComponent<Animator>();
		audioSource=gameObject.GetComponent<AudioSource>();
		
		if(pathType.Equals(PathType.Destination))
		{
			AgentDirectDestination();
		}

	}

	void Start()
	{
		
	}

	void Update()
	{

		if(pathType.Equals(PathType.Destination))
		{
			// The > 0 check ignores zero readings, and the threshold adds this script's
			// stoppingDistance to the agent's own: with 1 and 3 the car stops within 4 units.
			if (IsMoving && agent.remainingDistance > 0 && agent.remainingDistance < agent.stoppingDistance + stoppingDistance) {
				print("next");
				agent.Stop ();
				// Clearing IsMoving makes the detonation happen only once.
				IsMoving = false;
				Bomber ();
			}
		}
	}
	void AgentDirectDestination()
	{
		
		agent.SetDestination(destination.position);
		agent.Resume();
		IsMoving = true;
	}

	void Bomber()
	{

		gameObject.GetComponent<ExplosiveObject>().ApplyDamage(200);
		Invoke("BlastForce",0.2f);

	}

	void BlastForce()
	{
		
		// Only colliders on the layer mask are affected; an agent with several colliders is pushed
		// and damaged once.
		Collider[] colliders = Physics.OverlapSphere(transform.position,blastRadius,layer);
		HashSet<NavMeshAgent> thrownAgents=new HashSet<NavMeshAgent>();
		foreach(Collider col in colliders)
		{
			
			NavMeshAgent _agent=col.gameObject.GetComponentInParent<NavMeshAgent>();
			if(_agent && thrownAgents.Add(_agent))
			{
				_agent.enabled=false;
				if(!_agent.gameObject.GetComponent<Rigidbody>())
				{
					_agent.gameObject.AddComponent<Rigidbody>();

				}
				Rigidbody rb=_agent.gameObject.GetComponent<Rigidbody>();
				if(rb)
				{
					_agent.gameObject.SendMessage("damageHit",200,SendMessageOptions.DontRequireReceiver);
					rb.isKinematic=false;
					rb.useGravity	=true;
					rb.constraints=RigidbodyConstraints.None;
					// Every thrown agent gets this same mostly upward direction, whatever its
					// position relative to the car.
					Vector3 blastDir=new Vector3(0.25f,0.75f,0.25f);
					rb.mass=300;
					rb.AddForce(blastDir*blastForce,ForceMode.Impulse);
					rb.AddTorque(blastDir*blastForce,ForceMode.Impulse);

				}

			}
		}
		StartCoroutine (GameOver ());
	}
		
	public void damageHit(float dmg)
	{
		currentHealth-=dmg;
		// Example: with Health 50, a hit of 20 leaves 30 and fills the bar to 0.6.
		HealthBar.fillAmount=currentHealth/Health;
		// The dead flag lets Dead run once, so further hits below zero do not count the enemy
		// again.
		if(currentHealth<=0 && !dead)
		{
			currentHealth=0;
			HealthBar.fillAmount=0;
			dead=true;
			Dead();
		}
		
	}
	public void Dead()
	{
	
		KS_GameController.Instance.EnemyDie ();
		gameObject.GetComponent<ExplosiveObject> ().ApplyDamage (200);
		Destroy (gameObject, 1);
	}

	IEnumerator GameOver()
	{
		KS_GameController.Instance.ref_GamePlayController.ShowSniperEnemyPopUp("Car Blast","  Alert :Protect from CarBlast");
		yield return new WaitForSeconds(1f);
		KS_GameController.Instance.ref_GamePlayController.PlayerDead();
		StopCoroutine (GameOver ());
	}
}
