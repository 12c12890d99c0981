using UnityEngine;

/// <summary>
/// On releasing Space, places a copy of the prefab at each point where the planet's outline crosses
/// the camera's view rectangle, and logs how many points were found.
/// </summary>
public class IntersectionsGarbage : MonoBehaviour
{
    public GameObject prafab;

	private void Start ()
	{
	
	}
	
	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Space))
		{
			// The circle sits at the planet's position flattened to 2D, with the planet's radius.
			Circle2D planetCircle = Circle2D.FromCenterAndRadius(Map.Instance.Planet.transform.position.ToVector2(), Map.Instance.Planet.Radius);
		    
			Vector2 p1 = GameCamera.Instance.camera.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, 0.0f)).ToVector2();
			Vector2 p2 = GameCamera.Instance.camera.ScreenToWorldPoint(new Vector3(Screen.width, 0.0f, 0.0f)).ToVector2();
			Vector2 p3 = GameCamera.Instance.camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0.0f)).ToVector2();
			Vector2 p4 = GameCamera.Instance.camera.ScreenToWorldPoint(new Vector3(0.0f, Screen.height, 0.0f)).ToVector2();
			// The rectangle comes from the orthographic camera itself.
			Rectangle2D camRec = Rectangle2D.FromOrtographicCamera(GameCamera.Instance.camera);
			
			Vector2[] intersections = Intersection2D.GetIntersectionPoints(planetCircle, camRec);
			Debug.Log("POINTS COUNT = " + intersections.Length);
			
			// When the outline does not cross the view, the array is empty and nothing is spawned.
			foreach (Vector2 p in intersections)
			{
				GameObject point = Instantiate(prafab) as GameObject;
				point.transform.position = p.ToVector3();
			}
		}
	}
}
