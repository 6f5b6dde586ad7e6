/*
 * Controls a hostage that, as the Run type, walks back and forth along a patrol waypoint group
 * with a NavMeshAgent, pausing WaitonTarget seconds at each point. Each frame it also watches the
 * player's current weapon. The first shot puts the enemy animator into its sniper state, plays a
 * cry for help and schedules Fire after HostageKillTime seconds. Patrolling detects arrival and
 * starts WaitAfterReachingTarget, which picks the next waypoint through PickNextWaypoint and
 * travels there. ApplyDamage and HostageDeath play the death animation, disable the agent and,
 * through GameOverCall, set checkdeath, which Update turns into a single death sound.
 */
using UnityEngine;
using System.Collections;

public class HostageControll : MonoBehaviour
{
	public enum HostageType
	{
		Sit,
		Run,
		Hide
	}
	public HostageType hostageType;

	public Animator AnimatorComponent;
	public Animator EnemyAnimatorComponent;
	
	public WaypointGroup Patrolwaypoint;
	public WaypointGroup AttackWaypoint;
	public NavMeshAgent agent;
	public Transform curWayPoint;
	public Transform curWayPointAttack;
	public float WaitonTarget = 1;
	public float RunSpeed=1;
	public float WalkSpeed=1;
	public int firstWaypoint = 1;
	public float speedAmt = 0.1f;
	public float pickNextDestDist = 1;
	private Vector3 startPosition;
	
	public int waypointNumber;
	public Transform myTransform;
	public bool isNextPointAssigned = true;
	public bool isNextPointAssignedAttack = true;
	public bool isFire;
	public bool isAttacked;


	[HideInInspector]
	public PlayerWeapons PlayerWeaponsComponent;
	private WeaponBehavior WeaponBehaviorComponent;
	private bool countBackwards = false;
	

	public NPCAttack EnemyAttack;
	public CharacterDamage checkdamage;
	public float HostageKillTime=10;

	public AudioClip Help;
	public AudioClip Death;
	AudioSource audiosource;

	public Vector3 AfterDeathPos;
	public bool isdead;
	public bool checkdeath;
	void Start()
	{
		// Requires Camera.main to carry a CameraControl whose weapon object has PlayerWeapons
		// among its children.
		PlayerWeaponsComponent = Camera.main.transform.GetComponent<CameraControl>().weaponObj.GetComponentInChildren<PlayerWeapons>();
		myTransform = transform;
		audiosource=GetComponent<AudioSource>();
		if(hostageType==HostageType.Run)
		{
			ChangePoints();
		}
	}

	void ChangePoints()
	{
		AnimatorComponent.SetBool("isRun",true);
		// firstWaypoint counts from 1, so the default 1 selects index 0.
		curWayPoint = Patrolwaypoint.wayPoints[firstWaypoint - 1];
		startPosition = curWayPoint.position;
		speedAmt = WalkSpeed;
		TravelToPoint(curWayPoint.position);
	}
	
	void Update()
	{
		// Read again every frame so a weapon switch is picked up.
		WeaponBehaviorComponent = PlayerWeaponsComponent.CurrentWeaponBehaviorComponent;
		if(WeaponBehaviorComponent)
		{
			// isFire is only ever set in this class, so this reaction happens once per hostage.
			if (WeaponBehaviorComponent.shooting && !isFire)
			{
				Debug.Log("Attacking");
				isFire = true;
				EnemyAnimatorComponent.SetBool("isSniper",true);
				audiosource.clip=Help;
				audiosource.Play();
				Invoke ("Fire", HostageKillTime);
			} 
		}



		if(hostageType==HostageType.Run)
		{
			Patrolling();
		}

		// checkdeath comes from GameOverCall, and isdead makes the death sound play just once.
		if(checkdeath && !isdead)
		{
			audiosource.clip=Death;
			audiosource.Play();
			audiosource.loop=false;
			isdead=true;
			Debug.Log("GameOverCall Hostage");
		}

	}
	public void Fire()
	{
		// Fire stops the cry only when checkdamage is unset, then cancels every pending Invoke on
		// this component.
		if(checkdamage)
		{
		
		}
		else
		{
			audiosource.Stop();
		}

		CancelInvoke ();
	}
	
	
	
	
	public void Patrolling()
	{
		if(hostageType==HostageType.Run)
		{
			Vector3 newVec = TargetWaypoint().position;
			var distAmt = Vector3.Distance(newVec, myTransform.position);
			// On arrival the flag turns on and, in the same frame, back off while the wait
			// coroutine starts; that coroutine picks the next waypoint at once, so the next frame
			// measures distance to the new target.
			if (distAmt < pickNextDestDist && !isNextPointAssigned)
			{
				isNextPointAssigned = true;
			}
			
			
			if (isNextPointAssigned)
			{
				// The index is taken before the coroutine replaces the waypoint, and
				// PickNextWaypoint steps from it.
				waypointNumber = isAttacked ? AttackWaypoint.wayPoints.IndexOf(curWayPointAttack) : Patrolwaypoint.wayPoints.IndexOf(curWayPoint);
				if (distAmt < pickNextDestDist)
				{
					isNextPointAssigned = false;
					// With a single patrol waypoint the speed drops to 0.01 and the start position
					// moves onto it.
					if (Patrolwaypoint.wayPoints.Count == 1)
					{
						speedAmt = 0.01f;
						startPosition = newVec;
						
						
					}
				
					if (Vector3.Distance(newVec, myTransform.position) < pickNextDestDist)
					{
						
						StopCoroutine("WaitAfterReachingTarget");
						// Restarting by name replaces any wait still pending.
						StartCoroutine("WaitAfterReachingTarget");
						
					}
				}
			}
		}
	}
	
	IEnumerator WaitAfterReachingTarget()
	{
		Debug.Log("Reached on target");
		
		if(isAttacked)
		{
		
			curWayPointAttack = PickNextWaypoint(AttackWaypoint, curWayPointAttack, waypointNumber);
			
		}
		else
		{
			curWayPoint = PickNextWaypoint(Patrolwaypoint, curWayPoint, waypointNumber);
			// Zero speed holds the hostage during the wait, and TravelToPoint restores speedAmt
			// afterwards.
			agent.speed = 0;
		}
		yield return new WaitForSeconds(WaitonTarget);
		TravelToPoint(TargetWaypoint().position);
	}
	
	/// <summary>
	/// The waypoint being walked to: the attack waypoint once one is picked, else the patrol one.
	/// </summary>
	Transform TargetWaypoint()
	{
		return isAttacked && curWayPointAttack ? curWayPointAttack : curWayPoint;
	}

	/// <summary>
	/// Ping-pongs along the list: forward to the end, then backward to index 0, e.g. 0,1,2,1,0,1.
	/// A single waypoint is kept; index -1 (no attack waypoint yet) starts at index 0.
	/// </summary>
	Transform PickNextWaypoint(WaypointGroup waypoints, Transform currentWaypoint, int curWaypointNumber)
	{
		Transform newWaypoint = currentWaypoint;
		if (!countBackwards)
		{
			if (curWaypointNumber < waypoints.wayPoints.Count - 1)
			{
				
				newWaypoint = waypoints.wayPoints[curWaypointNumber + 1];
			}
			else if (curWaypointNumber > 0)
			{
				newWaypoint = waypoints.wayPoints[curWaypointNumber - 1];
				countBackwards = true;
			}
		}
		else
		{
			if (curWaypointNumber > 0)
			{
				newWaypoint = waypoints.wayPoints[curWaypointNumber - 1];
				
			}
			else
			{
				newWaypoint = waypoints.wayPoints[curWaypointNumber + 1];
				countBackwards = false;
				
			}
		}
		return newWaypoint;
		
		
		
	}
	void TravelToPoint(Vector3 position)
	{
		// Once death has disabled the agent, no destination is set.
		if(agent.isActiveAndEnabled)
		{
			agent.SetDestination(position);
			agent.Resume();
			agent.speed = speedAmt;
		}
		if(isAttacked)
		{
			AnimatorComponent.SetBool("isRun",true);
		}
	}
	
	public void ApplyDamage()
	{
		StopCoroutine (WaitBeforeDeath ());
		StartCoroutine (WaitBeforeDeath());
		
	}
	IEnumerator WaitBeforeDeath()
	{
		// The half-second delay comes before the death animation and the agent shutdown.
		yield return new WaitForSeconds(0.5f);
		AnimatorComponent.SetBool("Death", true);
		agent.enabled = false;
		
		StopCoroutine (GameOverCall ());
		StartCoroutine (GameOverCall());
	}
	public void HostageDeath()
	{
		AnimatorComponent.SetBool("Death", true);
		audiosource.loop=false;
		agent.enabled=false;
		StopCoroutine (GameOverCall ());
		StartCoroutine (GameOverCall());
	}

	IEnumerator GameOverCall()
	{
		yield return new WaitForSeconds(0.1f);
		checkdeath=true;
	}
}
