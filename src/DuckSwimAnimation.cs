/*
 * Keeps a duck bobbing while it exists. Each run queues a fresh DuckWaveAnimation with
 * TransformManager, and when that list finishes, the handler starts the next run.
 * CancelDuckAnimation only stops the next restart, so the current run plays to its end.
 */
using UnityEngine;

public class DuckSwimAnimation : MonoBehaviour
{
    private int animationId;
    private bool animateDuck = true;

    void Start()
    {       
        RunAnimation(HandleEndDuckAnimation);
    }

    void OnDestroy()
    {
        // Cancels the latest run by its stored id.
        TransformManager.Instance.Cancel(animationId);
    }

    /// <summary>
    /// Wywołanie, które anuluje animację
    /// </summary>
    public void CancelDuckAnimation()
    {
        animateDuck = false;
    }
    #region Methods

    /// <summary>
    /// tworzy animację kaczki
    /// </summary>
    /// <param name="onFinish">funkcja wywoływana po zakończeniu animacji</param>
    private void RunAnimation(ActionDelegate onFinish)
    {
        DuckWaveAnimation duckWaveAndAnimation = new DuckWaveAnimation();

        animationId = TransformManager.Instance.AddTransform(this.gameObject, (id, obj, transform, t) =>
        {
            if (t == TransformEventType.OnListFinished)
            {
                if (onFinish != null)
                {
                    onFinish();
                }
            }
        }, new ITransform[] { duckWaveAndAnimation });
    }

    private void HandleEndDuckAnimation()
    {
        if (animateDuck)
        {
            RunAnimation(HandleEndDuckAnimation);
        }
    }
    #endregion
}
