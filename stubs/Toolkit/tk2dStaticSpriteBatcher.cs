// Stands in for 2D Toolkit's static sprite batcher (tk2dStaticSpriteBatcher), which bakes the
// sprites under it into one static mesh. Nothing is drawn here, so there is nothing to bake.
using UnityEngine;

public class tk2dStaticSpriteBatcher : MonoBehaviour
{
    public void Commit()
    {
    }
}
