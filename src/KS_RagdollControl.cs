/*
 * On start, destroys the whole object after destroyTime seconds when destroy is set, and removes
 * its BoxCollider, if any, after colliderDestroyTime seconds.
 */
using UnityEngine;

public class KS_RagdollControl : MonoBehaviour {

	
	public bool destroy;
	public float destroyTime=5;
	public float colliderDestroyTime=1;


	void Start () {
		if(destroy)
		{
			Destroy(gameObject,destroyTime);
		}

		if(gameObject.GetComponent<BoxCollider>())
		{
			Destroy(gameObject.GetComponent<BoxCollider>(),colliderDestroyTime);
		}

	}
	
	
	void Update () {
	
	}



}
