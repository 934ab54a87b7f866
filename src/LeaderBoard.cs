/*
 * Shows an IMGUI leaderboard that fades in over the main menu, downloads scores, and fades out
 * when continue is pressed. Awake lays out every rectangle once from the screen size. OnEnable
 * starts a fade-in and, unless a request is pending, LoadHighScores, which fills scores and clears
 * loadingScores so OnGUI switches from a status label to the table. DoFade drives fadeValue, which
 * OnGUI applies as GUI alpha, and toggles the main menu and this component when each fade ends.
 */
using UnityEngine;

using System.Collections;

public class LeaderBoard : MonoBehaviour {
	public Texture2D backgroundImage;
	public Texture2D leaderboardTitleImage;
	public Texture2D continueButtonImage;

	public float referenceResolutionWidth = 1024f;
	public Color ownScoreColour = Color.red;
	public Color ownScoreBackgroundColour = new Color(0,0,0,0.7f);
	public float fadingSpeed = 2f;
	/// <summary>
	/// Row 0 is drawn in ownScoreColour over the highlight bar, so it holds the player's own entry;
	/// Initialise needs at least one element.
	/// </summary>
	public ScoreBoardItem[] scores;

	private Rect ownScoreRect;
	private Rect ownScoreHighlightRect;
	private Rect screenRect;
	private Rect continueButtonRect;
	private Rect leaderboardTitleImageRect;

	private float scaleFactor;
	private float fadeValue;
	private bool requestingServer;
	private bool fading;
	private int i;
	
	private string loadingText = "Loading scores...";
	private bool loadingScores = true;
	
	private Font textFont;
	private Color fadeColor;
	
	private Texture2D ownScoreBackgroundTexture;

	private SoundRandomiser soundPlayer;
	
	void Awake() {
		soundPlayer = GameObject.Find("Main Menu").GetComponent<SoundRandomiser>();
		Initialise();
	}
	
	void OnEnable() {
		StartCoroutine(DoFade(false));
		
		// Stops a second download from starting if the board is re-enabled while a request is
		// still pending.
		if(!requestingServer) {
			StartCoroutine(LoadHighScores());
		}
	}
	
	void OnGUI () {
		GUI.depth = 1;
		
		// Only fade when we're actually fading
		if (fading) {
			fadeColor = GUI.color;
			fadeColor.a = fadeValue;
			GUI.color = fadeColor;
		}
		
		// Draw the background
		GUI.DrawTexture(screenRect, backgroundImage, ScaleMode.ScaleAndCrop);
		
		// This stays true after a connection or server failure, so the error text in loadingText
		// appears in place of the table.
		if(loadingScores) {
			// Draw either a text label...
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			GUI.Label(screenRect, loadingText);
		} else {
			// Or the leaderboard heading image and leaderboard
			GUI.DrawTexture(leaderboardTitleImageRect, leaderboardTitleImage);
			
			// Highlighted score background
			GUI.DrawTexture(ownScoreHighlightRect, ownScoreBackgroundTexture);
			
			for(i=0;i<scores.Length;i++) {
				if(i==0) {
					GUI.contentColor = ownScoreColour;
				} else {
					GUI.contentColor = Color.white;
				}
				
				
				GUI.skin.label.alignment = TextAnchor.MiddleLeft;
				GUI.Label(scores[i].positionDrawingRect, scores[i].position);
				
				GUI.skin.label.alignment = TextAnchor.MiddleLeft;
				GUI.Label(scores[i].nameAndScoreDrawingRect, scores[i].name);

				GUI.skin.label.alignment = TextAnchor.MiddleRight;
				GUI.Label(scores[i].nameAndScoreDrawingRect, scores[i].score);
			}
		}
		
		// Set the continue button background
		GUI.skin.button.normal.background = continueButtonImage;
		GUI.skin.button.hover.background = continueButtonImage;
		GUI.skin.button.active.background = continueButtonImage;
	
		if (GUI.Button(continueButtonRect, string.Empty)) {
			soundPlayer.PlayRandomAudioAsSFX();

			StartCoroutine(DoFade(true));
		}
	}
	
	void Initialise() {
		// A 1x1 texture stretched by DrawTexture gives a solid translucent bar; Apply with
		// makeNoLongerReadable true uploads it and drops the CPU copy.
		ownScoreBackgroundTexture = new Texture2D(1,1);
		ownScoreBackgroundTexture.SetPixel(0,0,ownScoreBackgroundColour);
		ownScoreBackgroundTexture.Apply(false, true);
		
		// Layout scales by width only: a 2048-pixel-wide screen gives scaleFactor 2, which doubles
		// image sizes and margins.
		scaleFactor = Screen.width / referenceResolutionWidth;

		// Set up the screen rectangle
		screenRect = new Rect(0,0,Screen.width, Screen.height);
		
		// Set up the heading image rectangle
		leaderboardTitleImageRect = new Rect(0,0,leaderboardTitleImage.width * scaleFactor,leaderboardTitleImage.height * scaleFactor);
		leaderboardTitleImageRect.x = Screen.width/2f - leaderboardTitleImageRect.width/2;
		leaderboardTitleImageRect.y = 10f * scaleFactor;
		
		// Set up the continue button rectangle
		continueButtonRect = new Rect(0,0,continueButtonImage.width * scaleFactor,continueButtonImage.height * scaleFactor);
		continueButtonRect.x = Screen.width/2f - continueButtonRect.width/2f;
		continueButtonRect.y = Screen.height - continueButtonRect.height - 10 * scaleFactor;
		
		// calculate the row height from the available height
		Rect drawRect = new Rect(130f * scaleFactor, leaderboardTitleImageRect.y + leaderboardTitleImageRect.height + 10f * scaleFactor,Screen.width,0);
		// The gap between the title and the continue button, minus a margin, is split into 11
		// equal row heights, stacked downward from just below the title.
		drawRect.height = ((Screen.height - (leaderboardTitleImageRect.y + leaderboardTitleImageRect.height)) - (Screen.height - continueButtonRect.y) - 10 * scaleFactor) / 11;
		
		Rect drawRect2 = drawRect;
		// The name and score column starts 140 scaled pixels right of the position column and ends
		// 130 scaled pixels from the right edge; name and score share this rect using left and
		// right alignment.
		drawRect2.x += 140f * scaleFactor;
		drawRect2.width = Screen.width - drawRect2.x - 130f * scaleFactor;
		
		for(i=0;i<scores.Length;i++) {
			scores[i].positionDrawingRect = drawRect;
			scores[i].nameAndScoreDrawingRect = drawRect2;
			drawRect.y += drawRect.height;
			drawRect2.y += drawRect.height;
		}
		
		ownScoreHighlightRect = scores[0].positionDrawingRect;
		ownScoreHighlightRect.x = 0;
		ownScoreHighlightRect.width = Screen.width;
		
		// The size follows the scale and is clamped to 16..45: scaleFactor 0.5 gives 13, raised to
		// 16, and scaleFactor 2 gives 52, lowered to 45.
		int fontSize = (int)(26 * scaleFactor);
		if(fontSize < 16) {
			fontSize = 16;
		}
		if(fontSize > 45) {
			fontSize = 45;
		}
		
		// The resource name is fontBase, a space and the size number; a size with no matching
		// asset only logs an error.
		textFont = Resources.Load(PersistentGameData.fontBase+" "+System.Convert.ToString(fontSize), typeof(Font)) as Font;
		if(textFont==null) {
			Debug.LogError("Font size not found!");
		}

	}
	
	IEnumerator LoadHighScores() {		
		requestingServer=true;
		loadingScores=true;
		
		WWW networkTest = new WWW("http://gameserver.example/ninjahoodie/NetworkTest.txt");
		
		yield return networkTest;
		
		// A transport error, or any body other than exactly OK, is treated as having no
		// connection.
		if( networkTest.error != null || networkTest.text != "OK")
		{			
			loadingText = "No Internet Access!?\nWhat kind of a ninja are you?!";
			loadingScores = true;
		}
		
		else
		{
			WWW request = new WWW(InkNet.currentBaseURL+"get_scores.php?devid="+WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier));
		
			yield return request;
		
			// A reply of ER or under 50 characters counts as a server failure, and loadingScores
			// stays true.
			if(request.text == "ER" || request.text.Length < 50) {
				loadingText = "Server Error!\nThe Samurai have attacked our database!";
				yield return null;
			} else {
				string[] scoreStrings = request.text.Split('\n');

				for(int i=0;i<scores.Length;i++) {
					if(i < scoreStrings.Length) {
						// Rows are split on newlines and fields on carriage returns, in the order
						// position, name, score; a row with fewer than three fields throws
						// IndexOutOfRangeException.
						string[] tempStrings = scoreStrings[i].Split('\r');
						scores[i].position = tempStrings[0] + '.';
						scores[i].name = tempStrings[1];
						scores[i].score = tempStrings[2];
					} else {
						scores[i].name = "-";
						scores[i].score = "-";
						scores[i].position = "-";
					}
				}
				
				// A first row with position 1 but an empty name and score is shown as dashes
				// rather than as a blank entry.
				if (scores[0].position == "1." && 
					scores[0].name == string.Empty && 
					scores[0].score == string.Empty) // are we in a database problem state?
				{ 
						scores[0].name = "-";
						scores[0].score = "-";
						scores[0].position = "-";
				}
			
				loadingScores = false;
			}
		
		}
		
		requestingServer=false;
		yield return null;
	}
	
	IEnumerator DoFade(bool fadingOut) {
		if(fadingOut) {
			//Enabling main menu
			GameObject.Find("Main Menu").GetComponent<MainMenu>().enabled = true;
			
			// Fading out: the main menu is enabled before alpha drops, and this component disables
			// itself once alpha reaches 0.
			fadeValue = 1;
			fading = true;
			
			
			
			
			// With fadingSpeed 2, each fade takes about half a second; the value is clamped
			// afterwards because the last step overshoots.
			while(fadeValue > 0) {
				fadeValue -= Time.deltaTime * fadingSpeed;
				yield return new WaitForEndOfFrame();
			}
			
			fadeValue = 0;
			fading = false;
			
			//Disable leaderboard
			this.enabled = false;
		} else {
			fadeValue = 0;
			fading = true;

			// Fading in: the main menu is disabled only after alpha reaches 1.
			while(fadeValue < 1) {
				fadeValue += Time.deltaTime * fadingSpeed;
				yield return new WaitForEndOfFrame();
			}
			
			fadeValue = 1;
			fading = false;
			
			//Disabling main menu
			GameObject.Find("Main Menu").GetComponent<MainMenu>().enabled = false;
		}
		
		
		yield return null;
	}
}
