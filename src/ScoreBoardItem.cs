/*
 * Holds one leaderboard row's display strings and the screen rectangles LeaderBoard computes for
 * drawing it.
 */
using UnityEngine;

[System.Serializable]
public class ScoreBoardItem {
	public string position;
	public string name;
	public string score;
	[System.NonSerialized]
	public Rect positionDrawingRect;
	[System.NonSerialized]
	public Rect nameAndScoreDrawingRect;
}
