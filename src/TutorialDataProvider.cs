/*
 * A DataProvider with no additions, using the base move queue unchanged.
 */
using UnityEngine;

public class TutorialDataProvider : DataProvider
{
	public TutorialDataProvider()
	{
		
	}
}
