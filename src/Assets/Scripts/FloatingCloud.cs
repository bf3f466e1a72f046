using UnityEngine;

public class FloatingCloud : MonoBehaviour 
{
	public float moveSpeed = 1f;

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Clouds freeze while the camera is in action.
		if(CameraFollow.instance.isInAction)
		{
			return;
		}
		
		// Wraps to just past the right edge, e.g. mapWidth 20: past -11 it jumps to 11.
		if(transform.position.x < -GameManager.mapWidth / 2f - 1)
		{
			transform.position = new Vector3(GameManager.mapWidth / 2f + 1, transform.position.y, transform.position.z);
		}
		
		transform.position += Vector3.left * Time.deltaTime * moveSpeed;
	}
}
