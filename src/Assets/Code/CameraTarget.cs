/*
 * Places the camera target at the midpoint between the player and the mouse's world position,
 * clamped to a square of half-width threshold around the player. With the player at (0,0), the
 * mouse at (10,2) and a threshold of 3, the midpoint (5,1) becomes (3,1). setMovement(false) pins
 * the target to the player.
 */
using UnityEngine;

public class CameraTarget : MonoBehaviour
{
	public Camera cam;
	public Transform player;
	public float threshold;
	bool canMove = true;
	private void Update()
	{	
		if(!canMove){
			transform.position = player.position;
			return;
		}
		Vector3 mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
		Vector3 focusPos = (player.position + mousePos)/2;
		
		focusPos.x = Mathf.Clamp(focusPos.x, player.position.x - threshold, player.position.x + threshold);
		focusPos.y = Mathf.Clamp(focusPos.y, player.position.y - threshold, player.position.y + threshold);
		transform.position = focusPos;
	}
	public void setThreshold(float newThreshold){
		threshold = newThreshold;
	}
	public void setMovement(bool move){
		canMove = move;
	}
}
