/* OblitInk Barrage - ComicSetter.cs */

using UnityEngine;

//Set the next comic, and set level to go to after comic is shown
public class ComicSetter : MonoBehaviour
{
	public int comicToShow;
	public int levelAfterComic;
	public bool goToComicNow=false;

	void Start()
	{
		PersistentGameData.comic=comicToShow;
		
		//If set true, will go straight to the comic
		if (goToComicNow)
		{
			// Scene index 1 is the comic scene that reads PersistentGameData.comic.
			Application.LoadLevel(1);
		}
	}
}
