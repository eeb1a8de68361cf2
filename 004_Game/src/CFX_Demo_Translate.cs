/*
 * Picks a random local rotation at start, masked per axis by rotation, then moves forward along
 * local axis each frame at speed units per second.
 */
using UnityEngine;

public class CFX_Demo_Translate : MonoBehaviour
{
	public Vector3 rotation = Vector3.forward;
	public Vector3 axis = Vector3.forward;
	public float speed = 30;
	public bool gravity;
	
	private Vector3 dir;
	
	void Start()
	{
		dir = new Vector3(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f));
		dir.Scale(rotation);
		transform.localEulerAngles = dir;
	}

	void Update ()
	{		
		transform.Translate(axis * speed * Time.deltaTime, Space.Self);
	}
}
