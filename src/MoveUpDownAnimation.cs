/*
 * Transform that moves an object from its position at activation by moveOffset1, with timing
 * arguments 0 and 1 × timeScale. When shake is set, it then moves the object by moveOffset2 from
 * wherever the first phase left it, over 0.02 × timeScale. It reports completion once elapsed time
 * passes 1.1 × timeScale: 1.32 by default, or 0.55 with a tScale of 0.5.
 */
using UnityEngine;


public class MoveUpDownAnimation : ST.ITransform
{
    private float timeScale = 1.2f;

    private GameObject worldObject;
         
    private float time = 0;
    
    private float animationLength = 1.1f;
    
    private AnimationHelper animationHelper;
    
    private Vector2 moveOffset1, moveOffset2;
    
    private Vector2 defaultPosition, lastPosition;
    
    private bool shake;

    public MoveUpDownAnimation(bool shake, Vector2 moveOffset1, Vector2 moveOffset2)
    {
        animationLength = 1.1f * timeScale;
        
        this.moveOffset1 = moveOffset1;
        this.shake = shake;
        
        // moveOffset2 is stored and used only when shake is set.
        if (shake)
        {
            this.moveOffset2 = moveOffset2;
        }
    }

    public MoveUpDownAnimation(bool shake, Vector2 moveOffset1, Vector2 moveOffset2, float tScale)
    {
        this.timeScale = tScale;
        animationLength = 1.1f * timeScale;

        this.moveOffset1 = moveOffset1;
        this.shake = shake;

        if (shake)
        {
            this.moveOffset2 = moveOffset2;
        }
    }

    protected override void DoActivate(GameObject obj)
    {
        this.worldObject = obj;

        animationHelper = new AnimationHelper();
        time = 0;

        defaultPosition = new Vector2(worldObject.transform.position.x, worldObject.transform.position.y);
    }

    protected override bool DoTransform(GameObject obj, float dt)
    {
        time += dt;
        if (shake)
        {
            if (time < 1 * timeScale)
            {
                animationHelper.AnimatePosition(worldObject, defaultPosition, moveOffset1, 0 * timeScale, 1 * timeScale, time);
                // Captured on every first-phase step, so the second phase starts from the last
                // sampled position.
                lastPosition = new Vector2(worldObject.transform.position.x, worldObject.transform.position.y);
            }
            else
            {
                animationHelper.AnimatePosition(worldObject, lastPosition, moveOffset2, 1 * timeScale, 0.02f * timeScale, time);
            }
        }
        else
        {
            animationHelper.AnimatePosition(worldObject, defaultPosition, moveOffset1, 0 * timeScale, 1 * timeScale, time);
        }

        if (time > animationLength)
        {
            return true;
        }

        return false;
    }
}
