/*
 * Describes one level entry: name, preview image, scene and comic identifiers, and a runtime-only
 * locked flag.
 */
using UnityEngine;


[System.Serializable]
public class levelOption {
	public string name;
	public Texture2D levelSelectionImage;
	public int sceneIdentifier;
	public int comicIdentifier;
	[System.NonSerialized]
	public bool locked;
}
