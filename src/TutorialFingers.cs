/*
 * Caches the element's tk2dAnimatedSprite on Start; Play shows its renderers and starts the sprite
 * animation, while Stop halts it and hides them.
 */
using UnityEngine;

public class TutorialFingers : TutorialElement
{
	private tk2dAnimatedSprite animation;

	public void Start()
	{
		this.animation = this.gameObject.GetComponent<tk2dAnimatedSprite>();
	}
	
	public void Play()
	{
		this.SetEnabled(true);
		this.animation.Play();
	}
	
	public void Stop()
	{
		this.animation.Stop();
		this.SetEnabled(false);
	}
}
