/*
 * Pulses the object's scale by adding scaleSpeed to all three axes each physics step. Awake takes
 * startScale from the X scale, and the pulse reverses whenever X leaves startScale plus or minus
 * scaleAmount.
 */
using UnityEngine;

public class HoverScale : MonoBehaviour {
	public float scaleSpeed = 0.005f;
	public float scaleAmount = 0.05f;
	private float startScale;
	
  private void Awake() {
  	startScale = transform.localScale.x;
  }
  
  private void FixedUpdate () {
    if (transform.localScale.x > startScale + scaleAmount || transform.localScale.x < startScale - scaleAmount) {
    	scaleSpeed = -scaleSpeed;
    }
    transform.localScale = transform.localScale + new Vector3(scaleSpeed, scaleSpeed, scaleSpeed);
  }
}
