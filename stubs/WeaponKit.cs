// Stand-in for the first-person weapon kit that the scripts were written against (an outside
// package): only the members that src/ calls.
using UnityEngine;

public class ExplosiveObject : MonoBehaviour
{
	public float hitPoints = 100;
	public bool detonated;

	public void ApplyDamage(float damage)
	{
		hitPoints -= damage;
		if (hitPoints <= 0 && !detonated)
		{
			detonated = true;
			Debug.Log(gameObject.name + " explodes");
		}
	}
}

public class CameraControl : MonoBehaviour
{
	public GameObject weaponObj;
}

public class PlayerWeapons : MonoBehaviour
{
	public WeaponBehavior CurrentWeaponBehaviorComponent;
}

public class WeaponBehavior : MonoBehaviour
{
	public bool shooting;
}

public class NPCAttack : MonoBehaviour
{
}

public class CharacterDamage : MonoBehaviour
{
}
