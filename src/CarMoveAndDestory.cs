/*
 * Moves a car along a PathManager's waypoints with a NavMeshAgent and blows it up on death or when
 * it reaches a GameOver trigger. Start reads the waypoint count, and once MoveCar sets moveOnPath,
 * Update advances currentPoint each time the agent nears its target. CarDestroy swaps the agent
 * for a Rigidbody, spawns a particle effect, launches the car upward with spin and destroys it
 * after two seconds. damageHit subtracts health, reports the kill once and destroys the car.
 * Entering the trigger also ends the player's game after 1.8 seconds.
 */
using UnityEngine;
using System.Collections;

public class CarMoveAndDestory: MonoBehaviour {
	public PathManager path;
	public int currentPoint;
	public int totalPoints;
	
	NavMeshAgent agent;


	public bool moveOnPath;

	public enum LevelType
	{
		IntroLevel,
		Sniper
	}
	public LevelType levelType;
	public float destoryForce;
	public GameObject destoryParticle;			//level destory particle 
	public bool dead;



	public float Health=50;
	public float currentHealth=50;

	// Use this for initialization
	void Start () {
		agent=gameObject.GetComponent<NavMeshAgent>();
		if(path!=null)
		{
			currentPoint=0;
			totalPoints=path.waypoints.Length;
		}

	}
	
	// Update is called once per frame
	void Update () {
		if(agent.enabled && moveOnPath)
		{
			// Advances to the next waypoint once within stoppingDistance plus one unit of a computed
			// path; remainingDistance still reads the old path while the new one is pending.
			if(!agent.pathPending && agent.remainingDistance<agent.stoppingDistance+1)
			{
				print("next");
				// moveOnPath is cleared so the check does not run again until setDestination sets
				// it back.
				moveOnPath=false;
				currentPoint++;
				setDestination();
			}
		}

		// Right Control destroys the car directly, skipping the health and kill reporting in
		// damageHit.
		if(Input.GetKeyDown(KeyCode.RightControl))
		{
			CarDestroy();
			print("destory");
		}
	}

	public void MoveCar()
	{
		moveOnPath=true;
	}
	
	void setDestination()
	{
		// Past the last waypoint the index wraps to 0: with 3 points, index 3 becomes 0, the agent
		// is stopped, and a destination at the first waypoint is still set.
		if(currentPoint>=totalPoints)
		{
			currentPoint=0;
			agent.Stop();
		}
		
		agent.SetDestination(path.waypoints[currentPoint].position);
		moveOnPath=true;
	}

	void CarDestroy()
	{
		if(!gameObject.GetComponent<Rigidbody>())
		{
			gameObject.AddComponent<Rigidbody>();
		}
		agent.enabled=false;
		GameObject particle = Instantiate(destoryParticle, transform.position, destoryParticle.transform.rotation);
		particle.transform.parent = transform;
		Rigidbody rb=gameObject.GetComponent<Rigidbody>();
		if(rb)
		{
			
			Vector3 blastDir=new Vector3(0,1f,0);
			rb.mass=300;
			rb.AddForce(blastDir*destoryForce,ForceMode.Impulse);
			rb.AddTorque(new Vector3(1f,1,1)*destoryForce,ForceMode.Impulse);
			
		}
		
		Destroy (gameObject, 2f);
		
		
	}

	public void damageHit(float dmg)
	{
		// A hit of exactly 10 on the intro level also shows a grenade hint.
		if(dmg.Equals(10) && levelType.Equals(LevelType.IntroLevel))
		{
			FindObjectOfType<GamePlayController>().ShowMessage("Grenade","Use Grenade and destroy Enemy car ");
		}
		currentHealth-=dmg;

		if(currentHealth<=0 && !dead)
		{
			currentHealth=0;
			dead=true;
			moveOnPath=false;
			FindObjectOfType<KS_GameController>().EnemyDie();
			CarDestroy();

		}
		
	}

	IEnumerator GameOver()
	{
		
		yield return new WaitForSeconds(1.8f);
		KS_GameController.Instance.ref_GamePlayController.PlayerDead();
		StopCoroutine (GameOver ());
	}
	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.tag.Equals("GameOver")) {
			
			CarDestroy ();
			
			StartCoroutine (GameOver ());
		}
		
	}
}
