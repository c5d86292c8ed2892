using UnityEngine;
using UnityEngine.UI;

public class TutorialControl : MonoBehaviour {

	// Update is called once per frame
	void Update () {

		// Any key or mouse button press hides the whole tutorial object.
		if (Input.anyKeyDown)
		{
			DeactivateTutorialGuides();
		}
		
	}

	void DeactivateTutorialGuides()
	{
		
		gameObject.SetActive(false);
		
		
	}


	
}
