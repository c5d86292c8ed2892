/*
 * Test screen for ads. The UI picks an ad type from a dropdown, then preloads or shows that type
 * through AdManager.Main. Each callback result is written to the console and an on-screen log.
 */
using Cydalor.Core.Ads;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;

public class TestAd : MonoBehaviour {

	[SerializeField] private Text logTxt;
	[SerializeField] private Dropdown typeDrop;

	private AdType adType = AdType.View;

	void Awake() {
		if (logTxt != null) {
			logTxt.text = string.Empty;
		}
	}

	void Log(string txt) {
		Debug.Log(txt);
		if (logTxt == null) {
			return;
		}

		// Adds a line break only when text already exists, so the first entry has no leading blank
		// line.
		string prevText = logTxt.text;
		if (!string.IsNullOrEmpty(prevText)) {
			prevText = string.Format("{0}\n",prevText);
		}
		logTxt.text = string.Format("{0}{1}",prevText,txt);
	}

	public void LoadScene() {
		UnityEngine.SceneManagement.SceneManager.LoadScene("AdTester");
	}

	public void BackToMain() {
		UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
	}
		

	public void PreloadInterstitial() {
		
		Log("Preloading: " + adType);
		AdManager.Main.PreloadAd(adType, () => {

			Log("Preload complete");

		},()=> {

			Log("Preload failed");

		}, null);
	}

	public void TestInterstitial() {
		
		AdManager.Main.ShowAd(adType, () => {
			
			Log("Ad displayed");

		},(received,adParams)=>{
			
			Log("Ad closed");

		},() => {
			
			Log("Ad unavailable");

		});

	}

	public void ChangeAdType() {
		if (typeDrop == null) {
			return;
		}

		// Index 0 maps to Boot and 2 to Reward. Index 1 and any other value fall back to View.
		switch(typeDrop.value) {
			case 0:
				adType = AdType.Boot;
				break;
			case 2:
				adType = AdType.Reward;
				break;
			default:
				adType = AdType.View;
				break;
		}


	}



}
