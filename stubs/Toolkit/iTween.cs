// Stands in for the iTween tweening library, only for the camera shake the game asks of it
// (ShakePosition). The object is moved by a random offset within the given amount, fading out
// over the given time, and is put back where it was at the end.
using UnityEngine;

public class iTween : MonoBehaviour
{
    private Vector3 amount;
    private float time;
    private float elapsed;
    private Vector3 startPosition;

    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        iTween shake = target.AddComponent<iTween>();
        shake.amount = amount;
        shake.time = time;
        shake.startPosition = target.transform.position;
    }

    protected void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed >= time)
        {
            transform.position = startPosition;
            Destroy(this);
            return;
        }
        float strength = 1f - elapsed / time;
        transform.position = startPosition + new Vector3(
            Random.Range(-amount.x, amount.x) * strength,
            Random.Range(-amount.y, amount.y) * strength,
            Random.Range(-amount.z, amount.z) * strength);
    }
}
