/*
 * Drives the victory or defeat banner: CreateVictory or CreateDefeat switch the crown, wings or
 * skull, set the ribbon clip, backdrop sprite and localized text, and then start
 * VictoryDefeatAnimation through TransformManager. Each finished pass calls
 * OnVictoryDefeatAnimationFinish, which starts another with the same flag, so the banner keeps
 * pulsing in a loop. RunShowVictoryDefeatAnimation separately moves the banner from above the
 * planet toward the finalPosition saved by a Create call, so one of those has to run before it.
 */
using UnityEngine;

public class VictoryDefeat : MonoBehaviour
{
    /// <summary>
    /// Angle around the planet used for placement; MoveToPositionImmediately writes it back in its
    /// ToBaseAngle form.
    /// </summary>
    public float Position;
    private tk2dAnimatedSprite ribbon;
    private tk2dSprite leftWing;
    private tk2dSprite rightWing;
    private tk2dSprite crown;
    private tk2dSprite skull;
    private tk2dSprite transparent;
    private tk2dTextMesh text;

    /// <summary>
    /// Target for RunShowVictoryDefeatAnimation; it stays at zero until CreateVictory or
    /// CreateDefeat sets it.
    /// </summary>
    private Vector2 finalPosition;

    private void Start()
    {
        ribbon = transform.FindChild("Ribbon").gameObject.GetComponent<tk2dAnimatedSprite>();
        leftWing = transform.FindChild("LeftWing").gameObject.GetComponent<tk2dSprite>();
        rightWing = transform.FindChild("RightWing").gameObject.GetComponent<tk2dSprite>();
        crown = transform.FindChild("Crown").gameObject.GetComponent<tk2dSprite>();
        skull = transform.FindChild("Skull").gameObject.GetComponent<tk2dSprite>();
        transparent = transform.FindChild("Transparent").gameObject.GetComponent<tk2dSprite>();
        text = transform.FindChild("Transparent/Text").gameObject.GetComponent<tk2dTextMesh>();
    }

    public void CreateVictory(Vector2 finalPosition)
    {
        // Start is called by hand so the child references exist even when this runs right after
        // instantiation, before Unity has called Start.
        Start();

        this.finalPosition = finalPosition;
        ribbon.clipId = ribbon.GetClipIdByName("RedRibbon");
        ribbon.Play();

        // Victory shows wings and crown and hides the skull; CreateDefeat sets the opposite.
        leftWing.transform.renderer.enabled = true;
        rightWing.transform.renderer.enabled = true;
        crown.transform.renderer.enabled = true;
        skull.transform.renderer.enabled = false;
        transparent.spriteId = transparent.GetSpriteIdByName("VicDef_transparent_red");
        text.text = LanguageManager.Instance.Text[245];

        // Commit pushes the new text into the tk2d text mesh.
        text.Commit();

        RunVictoryDefeatAnimation(true, OnVictoryDefeatAnimationFinish);
    }

    public void CreateDefeat(Vector2 finalPosition)
    {
        Start();

        this.finalPosition = finalPosition;
        ribbon.clipId = ribbon.GetClipIdByName("WhiteRibbon");
        ribbon.Play();

        leftWing.transform.renderer.enabled = false;
        rightWing.transform.renderer.enabled = false;
        crown.transform.renderer.enabled = false;
        skull.transform.renderer.enabled = true;
        transparent.spriteId = transparent.GetSpriteIdByName("VicDef_transparent_black");
        text.text = LanguageManager.Instance.Text[246];

        text.Commit();

        RunVictoryDefeatAnimation(false, OnVictoryDefeatAnimationFinish);
    }

    public void RunShowVictoryDefeatAnimation(float height, ActionDelegate onFinish)
    {
        MoveToPositionImmediately(Position, height);
        // The landing point sits 0.1 above the balance's Planet1Radius, at this object's angle,
        // measured from the planet's centre.
        Complex offset = Complex.FromPolar(Balance.CurrentBalance.Planet1Radius + 0.1f, Position);
        Complex surfacePosition = Complex.FromCartesian(Map.Instance.Planet.transform.position) + offset;
        Vector2 surfacePoint = new Vector2(surfacePosition.ToVector3().x, surfacePosition.ToVector3().y);
        // Two displacement vectors: from where the banner is now to the surface point, then from
        // the surface point to finalPosition; 8 is passed as the time scale.
        Vector2 deltaStepInitial = surfacePoint - new Vector2(transform.position.x, transform.position.y);
        Vector2 deltaStepNormal = finalPosition - surfacePoint;
        MoveUpDownAnimation moveUpDownAnimation = new MoveUpDownAnimation(true, deltaStepInitial, deltaStepNormal, 8f);
        TransformManager.Instance.AddTransform(gameObject,
                                               (id, obj, itransform, t) =>
                                               {
                                                   // onFinish fires only on OnListFinished, not on any
                                                   // other event.
                                                   if (t == TransformEventType.OnListFinished && onFinish != null)
                                                       onFinish();
                                               },
                                               moveUpDownAnimation);
    }

    public void RunVictoryDefeatAnimation(bool victory, VictoryDefeatAnimationDelegate onFinish)
    {
        var animation = new VictoryDefeatAnimation(victory);
        var transformId = TransformManager.Instance.AddTransform(gameObject,
                                                                 (id, obj, transform, t) =>
                                                                 {
                                                                     if (t == TransformEventType.OnListFinished && onFinish != null)
                                                                         onFinish(victory);
                                                                 },
                                                                 animation);
    }

    public void OnVictoryDefeatAnimationFinish(bool victory)
    {
        RunVictoryDefeatAnimation(victory, OnVictoryDefeatAnimationFinish);
    }

    private void MoveToPositionImmediately(float position, float height)
    {
        float tempZ = transform.position.z;

        // Only the stored angle goes through ToBaseAngle; the placement below uses the raw value.
        Position = CircleHelper.ToBaseAngle(position);
        Complex offset = Complex.FromPolar(Map.Instance.Planet.Radius + height, position);
        // Pointing up away from the planet centre and then rebuilding the rotation from its z
        // Euler angle alone removes any x or y tilt, so the banner stays flat in the 2D plane.
        transform.up = offset.ToVector3().normalized;
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, transform.rotation.eulerAngles.z));

        Complex worldPosition = Complex.FromCartesian(Map.Instance.Planet.transform.position) + offset;
        transform.position = worldPosition.ToVector3();
        // The original z is restored so placement changes only x and y.
        transform.position = new Vector3(transform.position.x, transform.position.y, tempZ);
    }
}
