using UnityEngine;

/// <summary>
/// A test scene that toggles a loading display over each configured object with on-screen buttons,
/// and jumps the current tank with the A and B keys.
/// </summary>
public class ObnerixGarbageTest : MonoBehaviour
{
	public GameObject[] objects;
	private bool[] loadingEnabled;
	
	public void Awake()
	{
		// One flag per object, so objects must be assigned before Awake runs.
		loadingEnabled = new bool[objects.Length];
		for (int i = 0; i < loadingEnabled.Length; i++)
		{
			loadingEnabled[i] = false;
		}
	}
	
	public void Update()
	{
		if (Input.GetKeyUp(KeyCode.A))
		{
		    // A moves the tank to angle π/2 and B to 3π/2, opposite sides of the circle.
		    Map.Instance.CurrentTank.MoveToPositionImmediately(Mathf.PI / 2.0f);
		}
		if (Input.GetKeyUp(KeyCode.B))
		{
		    Map.Instance.CurrentTank.MoveToPositionImmediately(3.0f / 2.0f * Mathf.PI);
		}
	}
	
	public void OnGUI()
	{
		for (int i = 0; i < objects.Length; i++)
		{
			if (GUI.Button(new Rect(10.0f, 10.0f + i * 50, 100f, 50f), "Loading " + (i + 1)))
			{
				Process(i);
			}
		}
	}
	
	private void Process(int number)
	{
		if (loadingEnabled[number])
		{
			Loading.Instance.Hide(objects[number]);
		}
		else
		{
			// The first two objects get 0 as the second argument and all others get 1.
			Loading.Instance.Show(objects[number], number < 2 ? 0 : 1, GenerateLongText());	
		}
		
		// Flipped after the call, so pressing the same button again does the opposite action.
		loadingEnabled[number] = !loadingEnabled[number];
	}
	
	private string GenerateLongText()
	{
		return "To jest bardzo dlugi tekst, ktory powinien zostac podzielony na kilka linijek. Powodzenia!!!!";
	}
}
