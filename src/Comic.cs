/*
 * Plain data holders: Comic describes a sequence of images and the level after it, and ComicBlock
 * holds one image with its drawing area.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Comic {
	public string	name;
	public string	baseFolder;
	public string[]	imageNames;
	public int		levelAfterComic;
	public bool		newChapter;
}

public class ComicBlock {
	public Rect 		drawingRect;
	public Texture2D 	image;
	public bool			halfPage;
	public bool			secondHalf;
}
