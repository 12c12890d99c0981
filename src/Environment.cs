/*
 * Builds and animates a backdrop of a background, a sun and two groups of clouds, all parented to
 * this object. CreateEnvironmentObjects must run before Update, CloudsVisible or ChangeRotation,
 * because it creates the cloud list, background and sun those methods use. Each frame Update
 * advances the sun and, while MoveClouds is set, every cloud along its circular orbit. Hiding
 * clouds through CloudsVisible also stops their movement, and showing them resumes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Environment : MonoBehaviour
{
    public enum TimeOfDay
    {
        Morning,
        Day,
        Evening,
        Night
    }

    public Sun Sun;

    /// <summary>
    /// Holds only the clouds; the sun and background are kept separately, so Update's cloud loop
    /// and CloudsVisible never touch them.
    /// </summary>
    private List<EnvironmentObject> environmentObjects;
    private int cloudSmallCount = 10;
    private int cloudBigCount = 10;

    /// <summary>
    /// Height above the planet radius given to the sun on creation; clouds sit lower, between 3 and
    /// 6.
    /// </summary>
    public float SunDefaultHeight = 6.5f;

    public bool MoveSun = true;
    public bool MoveClouds = true;

    private GameObject background;

    public Environment()
    {
    }

    void Update()
    {
        if (MoveSun)
        {
            Sun.Move();
        }
        if (MoveClouds)
        {
            foreach (EnvironmentObject environmentObject in environmentObjects)
            {
                environmentObject.Move();
            }
        }
    }

    public void CreateEnvironmentObjects()
    {
        // The list is recreated on every call, so a second call drops references to earlier clouds
        // without destroying their objects.
        environmentObjects = new List<EnvironmentObject>();
        CreateBackground();
        CreateSun();

        for (int i=0; i<cloudSmallCount; i++)
        {
            CreateSmallCloud();
        }
        for (int i=0; i<cloudBigCount; i++)
        {
            CreateBigCloud();
        }
    }

    public void ChangeRotation(Vector3 cameraRotation)
    {
        // Copies the camera's Euler angles onto the sun and background so both turn with the
        // camera.
        Sun.transform.localEulerAngles = cameraRotation;
        background.transform.localEulerAngles = cameraRotation;
    }

    public void CloudsVisible(bool value)
    {
        MoveClouds = value;
        foreach (EnvironmentObject environmentObject in environmentObjects)
        {
            // Only the renderer is toggled; the cloud objects stay active.
            environmentObject.transform.renderer.enabled = value;
        }
    }

    void CreateSun()
    {
        GameObject prefab = AssetQualityManager.Instance.Load<GameObject>("Prefabs/Environment/Sun");
        GameObject go = Instantiate(prefab) as GameObject;
        Sun = go.GetComponent<Sun>();
        Sun.transform.parent = transform;
        Sun.Height = SunDefaultHeight;
        Sun.Speed = 0.4f;
        // Places the sun at once at angle PI/2 on its orbit; Move then advances it from there at
        // speed 0.4.
        Sun.MoveToPositionImmediately(Mathf.PI / 2, Sun.Height);
    }

    void CreateSmallCloud()
    {
        GameObject prefab = AssetQualityManager.Instance.Load<GameObject>("Prefabs/Environment/Cloud");
        GameObject go = Instantiate(prefab) as GameObject;
        Cloud cloud = go.GetComponent<Cloud>();

        if (cloud != null)
        {
            cloud.transform.parent = transform;
        }

        // Small clouds orbit 3 to 4 above the planet radius, below the big ones at 4.5 to 6, and
        // move at speed 0.3 to 1.
        cloud.Height = 3f + Random.Range(0f, 1f);
        cloud.Speed = Random.Range(0.3f, 1f);
        // Random.Range(0, 2) times PI spreads start angles over the whole circle, 0 to 2 PI.
        cloud.MoveToPositionImmediately(Random.Range(0f, 2f) * Mathf.PI, cloud.Height);

        tk2dSprite sprite = go.GetComponent<tk2dSprite>();
        // Integer Random.Range excludes its upper bound, so this picks sprite names ending in 5 or
        // 6.
        sprite.spriteId = sprite.GetSpriteIdByName("cloud_day" + Random.Range(5, 7));

        float scale = Random.Range(2f, 4f);
        // Small clouds are enlarged 2 to 4 times through the sprite's own scale, while big clouds
        // scale the transform instead.
        cloud.GetComponent<tk2dSprite>().scale *= scale;

        // Sets local depth 6, less than the background's local depth of 8.
        cloud.transform.localPosition = new Vector3(cloud.transform.localPosition.x, cloud.transform.localPosition.y, 6f);

        environmentObjects.Add(cloud);
    }

    void CreateBigCloud()
    {
        GameObject prefab = AssetQualityManager.Instance.Load<GameObject>("Prefabs/Environment/Cloud");
        GameObject go = Instantiate(prefab) as GameObject;
        Cloud cloud = go.GetComponent<Cloud>();

        if (cloud != null)
        {
            cloud.transform.parent = transform;
        }

        cloud.Height = 4.5f + Random.Range(0f, 1.5f);
        cloud.Speed = Random.Range(0.5f, 1.5f);
        cloud.MoveToPositionImmediately(Random.Range(0f, 2f) * Mathf.PI, cloud.Height);

        tk2dSprite sprite = go.GetComponent<tk2dSprite>();
        // Picks sprite names ending in 1, 2 or 3, since the upper bound 4 is excluded.
        sprite.spriteId = sprite.GetSpriteIdByName("cloud_day" + Random.Range(1, 4));

        float scale = Random.Range(3f, 6f);
        // Scales the whole transform by 3 to 6 times.
        cloud.transform.localScale *= scale;

        cloud.transform.localPosition = new Vector3(cloud.transform.localPosition.x, cloud.transform.localPosition.y, 6f);

        environmentObjects.Add(cloud);
    }


    void CreateBackground()
    {
        GameObject prefab = AssetQualityManager.Instance.Load<GameObject>("Prefabs/Environment/Background");
        background = Instantiate(prefab) as GameObject;
        background.transform.parent = transform;

        // Background sits at local depth 8, behind the clouds at 6.
        background.transform.localPosition = new Vector3(0f, 0f, 8f);
    }
}
