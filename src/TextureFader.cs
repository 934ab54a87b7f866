using UnityEngine;
using System.Collections;

public class TextureFader: MonoBehaviour {
	public float fadingSpeed = 1.0f ;
	private float alphaValue = 1.0f;	// The alpha transparency value of the faded renderer
	public Renderer rendererToFade;		// The renderer to fade out
	private  Color tempColor;			// The color used to temporarily store intermediate values used to fade our object out
	
	public MonoBehaviour[] behavioursToEnableAfterFade;
	
	// Use this for initialization
	void Start () {
		if (rendererToFade != null) {
			StartCoroutine(DoFade());
		}
	}
	
	// Handles the fading process
	IEnumerator DoFade() {
		tempColor = rendererToFade.material.color;
		// Alpha drops by fadingSpeed per second, so at 1.0 the fade takes about a second; a
		// fadingSpeed of 0 or less never ends.
		while(alphaValue > 0.0) {
			yield return new WaitForEndOfFrame();		// Let the game run for one frame, then handle more of the script
			tempColor.a = alphaValue;
			
			rendererToFade.material.color = tempColor;
			alphaValue -= Time.deltaTime * fadingSpeed;
		}
		
		// The loop can leave alpha slightly above zero, so zero is set explicitly.
		tempColor.a = 0;
		rendererToFade.material.color = tempColor;
		
		// Behaviours are enabled only after the renderer is fully transparent.
		for (int index = 0; index < behavioursToEnableAfterFade.Length; ++index) {
			behavioursToEnableAfterFade[index].enabled = true;
		}
		yield return null;
		
	}
	
}
