using UnityEngine;

public class FacebookButtonAnimationFactory : TF.ITransformFactory {

	public FacebookButtonAnimationFactory ()
	{
	}

	[TF.Factory]
	public float? Time { get; set; }
	
	[TF.Factory]
	public Color? Target { get; set; }
	
	[TF.Factory]
	public bool? UseParent { get; set; }
	
	[TF.Factory]
	public bool? Press { get; set; }

	/// <summary>
	/// Press is never read here, and this makes a plain ToolkitColorTransform; the casts throw if
	/// Time, Target or UseParent is still null.
	/// </summary>
	public ITransform Create (){
		return new ST.ToolkitColorTransform(
						(Color) Target,
                        (float) Time,
                        (bool) UseParent);
	}
	
	public void LoadDefaultValues (){
	}
	
	public string Name{
		get{ return "Facebook button transform transform"; }
	}
}
