/*
 * Default explosion animation: it shows nothing and calls onFinish after one second.
 */
using UnityEngine;

public class ExplosionAnimation : MonoBehaviour 
{
	
    public virtual void StartAnimation(bool hitObstacle, ActionDelegate onFinish)
	{		
		Scheduler.Instance.AddTask(1.0f, () => 
		{
			if (onFinish != null)
			{
				onFinish();
			}
		});			
	}
}
