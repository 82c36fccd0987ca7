/*
 * Animates a loading label that shows "Now Loading" with zero to three trailing dots, adding one
 * dot every 0.3 seconds of scaled time and then wrapping back to none.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LoadGameCanvas : MonoBehaviour {

	private int count;

	[SerializeField] Text txtNowLoading;

	private const string NOW_LOADING = "Now Loading";

	void Start () {
		StartCoroutine(LoadingText());
	}

	private IEnumerator LoadingText() {
		string displayText = NOW_LOADING;
		for(int i=0; i<count; i++) {
			displayText += ".";
		}

		txtNowLoading.text = displayText;

		yield return new WaitForSeconds(0.3f);
		count++;
		if(count > 3) {
			count = 0;
		}
		// Each pass starts a new coroutine for the next frame of the cycle, so the animation keeps
		// going while this component stays enabled.
		StartCoroutine(LoadingText());
	}
}
