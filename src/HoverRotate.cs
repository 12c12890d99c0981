/*
 * Wobbles the object around Z by rotateSpeed each physics step, reversing direction whenever the
 * summed angle passes plus or minus rotateAmount.
 */
using UnityEngine;

public class HoverRotate : MonoBehaviour {
	public float rotateSpeed = 0.1f;
	public float rotateAmount = 5;
	private float currRotation;
	
  private void Awake() {
  	currRotation = 0;
  }
  
  private void FixedUpdate () {
    if (currRotation > rotateAmount || currRotation < -rotateAmount) {
    	rotateSpeed = -rotateSpeed;
    }
    transform.Rotate(0, 0, rotateSpeed);
		currRotation += rotateSpeed;
  }
}
