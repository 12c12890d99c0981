/*
 * Base for tutorial overlay elements, providing move and fade animations that run through the
 * shared TransformManager, plus renderer toggling. Each animation is registered as a single-item
 * transform list, and an optional callback fires when the list reaches OnListFinished. The fade
 * overloads default to this element's own GameObject and a speed of 1.0. The instance versions
 * record the registration id in animationId, so a subclass can cancel whichever animation was
 * started most recently.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialElement : MonoBehaviour
{
	/// <summary>
	/// This is overwritten by every instance move or fade call, so only the latest such animation
	/// can be cancelled through it.
	/// </summary>
	protected int animationId;
	
	/// <summary>
	/// This static variant does not store the transform id, so the caller cannot cancel the
	/// animation through animationId.
	/// </summary>
	public static void RunMoveElementAnimation(GameObject element, float animationTime, Vector2 finalPosition, ActionDelegate onFinish)
	{
		TutorialMoveElementAnimation animation = new TutorialMoveElementAnimation(element, animationTime, finalPosition);
		TransformManager.Instance.AddTransform(element, (id, obj, transform, t) =>
		{
			if (t == TransformEventType.OnListFinished && onFinish != null)
			{
				onFinish();
			}
			if (t == TransformEventType.OnTransformCancel)
			{
				// On cancel, the animation is told through HandleCancel, so it can respond to
				// being stopped part-way.
				animation.HandleCancel();
			}
		}, 
		new ITransform[]
		{
			animation
		});
	}
	
	public void SetEnabled(bool enabled)
	{
		// Hides or shows the element without deactivating it: the renderer on the element itself
		// and on every child found by GetAllChildren is switched.
		this.gameObject.renderer.enabled = enabled;
		List<GameObject> elements = GameObjectHelper.GetAllChildren(this.gameObject, true);
		foreach (GameObject gameObject in elements)
		{
			gameObject.renderer.enabled = enabled;
		}
	}
	
	public void RunMoveElementAnimation(float animationTime, Vector2 finalPosition, ActionDelegate onFinish)
	{
		this.RunMoveElementAnimation(animationTime, 0.0f, finalPosition, onFinish);
	}
	
	public void RunMoveElementAnimation(float animationTime, float endOffset, Vector2 finalPosition, ActionDelegate onFinish)
	{
		TutorialMoveElementAnimation animation = new TutorialMoveElementAnimation(this.gameObject, animationTime, endOffset, finalPosition);
		this.animationId = TransformManager.Instance.AddTransform(this.gameObject, (id, obj, transform, t) =>
		{
			if (t == TransformEventType.OnListFinished && onFinish != null)
			{
				onFinish();
			}
			if (t == TransformEventType.OnTransformCancel)
			{
				animation.HandleCancel();
			}
		}, 
		new ITransform[]
		{
			animation
		});
	}
	
	public void RunFadeInAnimation(ActionDelegate onFinish)
	{
		RunFadeInAnimation(gameObject, onFinish, 1.0f);
	}
	
	public void RunFadeOutAnimation(ActionDelegate onFinish)
	{
		RunFadeOutAnimation(gameObject, onFinish, 1.0f);
	}
	
	public void RunFadeInAnimation(ActionDelegate onFinish, float speed)
	{
		RunFadeInAnimation(gameObject, onFinish, speed);
	}
	
	public void RunFadeOutAnimation(ActionDelegate onFinish, float speed)
	{
		RunFadeOutAnimation(gameObject, onFinish, speed);
	}

	public void RunFadeInAnimation(GameObject element, ActionDelegate onFinish)
	{
		RunFadeInAnimation(element, onFinish, 1.0f);
	}
	
	public void RunFadeOutAnimation(GameObject element, ActionDelegate onFinish)
	{
		RunFadeOutAnimation(element, onFinish, 1.0f);
	}		
	
	public void RunFadeInAnimation(GameObject element, ActionDelegate onFinish, float speed)
	{
		// Fade-in is built with both a start and an end visibility (0 to 1). Unlike the move
		// variants, no cancel handling is attached.
		var animation = new ST.RecursiveVisibilityTransform(0, 1, speed);
		this.animationId = TransformManager.Instance.AddTransform(element, (id, obj, transform, t) =>
		{
			if (t == TransformEventType.OnListFinished && onFinish != null)
			{
				onFinish();
			}
		}, 
		new ITransform[]
		{
			animation
		});	
	}
	
	public void RunFadeOutAnimation(GameObject element, ActionDelegate onFinish, float speed)
	{
		// Fade-out takes only a target of 0 and starts from the element's current visibility.
		var animation = new ST.RecursiveVisibilityTransform(0, speed);
		this.animationId = TransformManager.Instance.AddTransform(element, (id, obj, transform, t) =>
		{
			if (t == TransformEventType.OnListFinished && onFinish != null)
			{
				onFinish();
			}
		}, 
		new ITransform[]
		{
			animation
		});
	}
}
