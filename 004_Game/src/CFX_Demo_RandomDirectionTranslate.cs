/*
 * Moves the object every frame along a direction randomised once at start, optionally adding a
 * gravity drift.
 */
using UnityEngine;

public class CFX_Demo_RandomDirectionTranslate : MonoBehaviour
{
	public float speed = 30;
	public bool gravity;
	public Vector3 baseDir = Vector3.zero;
	public Vector3 axis = Vector3.forward;
	
	private Vector3 dir;
	
	// Use this for initialization
	void Start ()
	{
		//Random dir direction
		dir = new Vector3(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f)).normalized;
		
		//Apply axis filter
		dir.Scale(axis);
		
		//Add base dir
		dir += baseDir;
	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.Translate( dir * speed * Time.deltaTime);
		if (gravity)
		{
			// Adds displacement proportional to gravity each frame, which gives a constant drift
			// rather than an accelerating fall, in the object's local space.
			transform.Translate(Physics.gravity * Time.deltaTime);
		}
	}
}
