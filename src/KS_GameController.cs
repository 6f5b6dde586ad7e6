using UnityEngine;

/// <summary>
/// Level controller: counts the enemies killed and hands on the level's GamePlayController.
/// </summary>
public class KS_GameController : MonoBehaviour {

	public static KS_GameController Instance;
	public GamePlayController ref_GamePlayController;
	public int enemiesKilled;

	void Awake () {
		Instance=this;
	}

	public void EnemyDie()
	{
		enemiesKilled++;
		print("Enemy killed : "+enemiesKilled);
	}
}
