/*
 * A single persistent object that sends device registration, high scores, level results and
 * analytics to a web server as HTTP GET requests with escaped query strings. Each submit coroutine
 * first fetches a test file and treats the network as up only when that fetch has no error and its
 * body is exactly "OK". When a score or analytics send cannot be made, the full URL is appended to
 * a newline-joined queue that is kept in PlayerPrefs, and Start replays that queue once. For build
 * indexes other than 0 and 1, OnLevelWasLoaded resets the level timer and starts CountFPS, and
 * SubmitLevel stops it and reports the time and the average frame rate.
 */
using UnityEngine;
using System;
using System.Collections;

public class InkNet : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake to the one instance that survives, so callers can reach the public submit
	/// methods through this field.
	/// </summary>
	public static InkNet reference;
	/// <summary>
	/// Stays empty unless Awake finds an iPhone or Android player.
	/// </summary>
	public static string currentBaseURL = string.Empty;
	/// <summary>
	/// True once an instance has claimed the singleton, so later copies, such as those from a
	/// reloaded scene, destroy themselves.
	/// </summary>
	public static bool existsAlready;
	private int currentFrameRate;
	private int lastFrameCount;
	private float timeAtLevelStart;
	/// <summary>
	/// Sum of the per-second frame counts since the level loaded. framerateCounts is the number of
	/// one-second samples in that sum.
	/// </summary>
	private int framerateCounter;
	private int framerateCounts;
	/// <summary>
	/// Every entry is added with a leading '\n', so a non-empty queue starts with a newline. It is
	/// persisted under the key "requestQueue".
	/// </summary>
	private string requestQueue = string.Empty;
	
	private string appleBaseURL = "http://gameserver.example/ninjahoodie/IOS_PATH_KEY_PLACEHOLDER/";
	private string androidBaseURL = "http://gameserver.example/ninjahoodie/ANDROID_PATH_KEY_PLACEHOLDER/";

	void Awake () 
	{
		if(existsAlready)
		{
			Destroy(gameObject);
			return;
		}
		existsAlready = true;
		// The object survives scene loads, so the queue, the level timer and the running
		// coroutines carry over between levels.
		DontDestroyOnLoad(gameObject);
		reference = this;
		//Set the correct base url depending on platform
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			currentBaseURL = appleBaseURL;
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			currentBaseURL = androidBaseURL;
		}
		else
		{
			// Removes only this component. The GameObject and existsAlready are left as they are.
			Destroy (this);
		}
		//Load the request queue if it exists
		requestQueue = PlayerPrefs.GetString("requestQueue");
		//Frame rate vars
		lastFrameCount = Time.frameCount;
		timeAtLevelStart = Time.realtimeSinceStartup;
	}	

	void Start()
	{
		// Both coroutines run at once, and each makes its own network test.
		StartCoroutine(SubmitDeviceData());
		StartCoroutine(ProcessRequestQueue());
	}
	
	void OnLevelWasLoaded()
	{
		// Scenes at build index 0 and 1 only write the queue to PlayerPrefs. Every other scene
		// restarts the timer and the frame counters.
		if(Application.loadedLevel == 0 || Application.loadedLevel == 1)
		{
			
			PlayerPrefs.SetString("requestQueue", requestQueue);
		}
		else
		{
			timeAtLevelStart = Time.realtimeSinceStartup;
			framerateCounter = 0;
			framerateCounts = 0;
			lastFrameCount = Time.frameCount;
			// Started by name so SubmitLevel, or the next level's load, can stop it with StopCoroutine.
			StopCoroutine("CountFPS");
			StartCoroutine("CountFPS");
		}
	}
	
	void OnApplicationPause()
	{
		//Save the request queue in case
		PlayerPrefs.SetString("requestQueue", requestQueue);
		// Save forces PlayerPrefs to disk. The other writes in this class only call SetString.
		PlayerPrefs.Save();
	}
	
	public void SendAnalyticsData(string analyticsType, string analyticsData)
	{
		StartCoroutine(SubmitAnalyticsData(analyticsType, analyticsData));
	}

	public void SubmitHS(int scoreToSubmit)
	{
		StartCoroutine(SubmitHighScore(scoreToSubmit));
	}
	
	/// <summary>
	/// Sampling stops before the counters are read. The framerateCounts &gt; 0 check keeps the
	/// average from dividing by zero. Example: samples 30, 29 and 30 give 89 / 3 = 29, because the
	/// division is on integers.
	/// </summary>
	public void SubmitLevel()
	{
		StopCoroutine("CountFPS");
		if(framerateCounts > 0 && Application.loadedLevel != 0 && Application.loadedLevel != 1)
		{
			StartCoroutine(SubmitLevelScore(Convert.ToString(PersistentGameData.level), 
			                                Convert.ToString(PersistentGameData.score), 
			                                Convert.ToString(Time.realtimeSinceStartup-timeAtLevelStart),
			                                Convert.ToString(framerateCounter/framerateCounts)));
		}
	}
	
	/// <summary>
	/// The whole queue is dropped, not trimmed, once it passes 30000 characters, so the entry just
	/// added is lost as well.
	/// </summary>
	private void QueueRequest(string request)
	{
		requestQueue += '\n' + request;
		//Wipe the queue if its too big
		if(requestQueue.Length > 30000)
		{
			requestQueue = string.Empty;
		}
		PlayerPrefs.SetString("requestQueue", requestQueue);
	}
	
	
	//Coroutines below here

	IEnumerator ProcessRequestQueue()
	{
		//Test if we have a valid network connection and return if not
		WWW networkTest = new WWW("http://gameserver.example/ninjahoodie/NetworkTest.txt");
		yield return networkTest;
		if(networkTest.error != null || networkTest.text != "OK")
		{
			//No valid network connection
			yield return null;
		}
		else
		{
			// The snapshot lets requests queued during the loop survive. Example: sentRequests is
			// "\nA". While A is sending, "\nC" is queued, so the queue becomes "\nA\nC". It starts
			// with the snapshot, so "\nC" remains. If the 30000-character wipe happened in the
			// meantime, the queue no longer starts with the snapshot and is kept as it is.
			string sentRequests = requestQueue;
			string[] requests = sentRequests.Split('\n');
			int i = 0;
			while(i<requests.Length)
			{
				// Requests go one at a time, in order. Their responses are not checked, so each
				// one is removed from the queue whether or not the server accepted it.
				WWW request = new WWW(requests[i]);
				yield return request;
				i++;
			}
			
			// Only the sent requests are removed; any queued while this loop was running stay.
			requestQueue = requestQueue.StartsWith(sentRequests, StringComparison.Ordinal) ? requestQueue.Substring(sentRequests.Length) : requestQueue;
			
			PlayerPrefs.SetString("requestQueue", requestQueue);
			yield return null;
		}
	}
	
	/// <summary>
	/// Nothing is sent when the player name is empty or the score is 0. Otherwise the score goes to
	/// the queue both when the network test fails and when the server reply is anything other than
	/// "0".
	/// </summary>
	IEnumerator SubmitHighScore(int highScore)
	{
		//Return if we have no name or if the score is 0
		if(PersistentGameData.playerName == string.Empty || highScore == 0)
		{
			yield return null;
		}
		else
		{
			//Test if we have a valid network connection and return if not
			WWW networkTest = new WWW("http://gameserver.example/ninjahoodie/NetworkTest.txt");
			yield return networkTest;
			if(networkTest.error != null || networkTest.text != "OK")
			{
				//No valid network connection
				QueueRequest(currentBaseURL + 
				             "register_score.php" +
				             "?type=hs" +
				             "&devid=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier) + 
				             "&name=" + WWW.EscapeURL(PersistentGameData.playerName) +
				             "&score=" + WWW.EscapeURL(Convert.ToString(highScore)));
				yield return null;
			}
			else
			{
				WWW request = new WWW(currentBaseURL +
				                                   "register_score.php" +
				                                   "?type=hs" +
				                                   "&devid=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier) + 
				                                   "&name=" + WWW.EscapeURL(PersistentGameData.playerName) +
				                                   "&score=" + WWW.EscapeURL(Convert.ToString(highScore)));
				yield return request;
				// Only the exact reply "0" counts as accepted. Any other body, including an error
				// page, queues the same URL for a later retry.
				if(request.text != "0")
				{
					QueueRequest(currentBaseURL + 
					             "register_score.php" +
					             "?type=hs" +
					             "&devid=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier) + 
					             "&name=" + WWW.EscapeURL(PersistentGameData.playerName) +
					             "&score=" + WWW.EscapeURL(Convert.ToString(highScore)));
				}
			}
		}
		yield return null;
	}
	
	IEnumerator SubmitLevelScore(string levelID, string score, string levelTime, string levelFPS)
	{
		// An average that came out as the string "0" is sent as "-1".
		if(levelFPS == "0")
		{
			levelFPS = "-1";
		}
		
		//Test if we have a valid network connection and return if not
		WWW networkTest = new WWW("http://gameserver.example/ninjahoodie/NetworkTest.txt");
		yield return networkTest;
		if(networkTest.error != null || networkTest.text != "OK")
		{
			//No valid network connection
			QueueRequest(currentBaseURL + 
			             "register_score.php" +
			             "?type=ls" +
			             "&devid=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier) + 
			             "&levid=" + WWW.EscapeURL(levelID) + 
			             "&score=" + WWW.EscapeURL(score) +
			             "&levtime=" + WWW.EscapeURL(levelTime) +
			             "&levfps=" + WWW.EscapeURL(levelFPS));
			yield return null;
		}
		else
		{
			// When the network is up, the reply is not checked and nothing is queued.
			WWW request = new WWW(currentBaseURL + 
			                                   "register_score.php" +
			                                   "?type=ls" +
			                                   "&devid=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier) + 
			                                   "&levid=" + WWW.EscapeURL(levelID) + 
			                                   "&score=" + WWW.EscapeURL(score) +
			                                   "&levtime=" + WWW.EscapeURL(levelTime) +
			                                   "&levfps=" + WWW.EscapeURL(levelFPS));
			yield return request;
		}
		yield return null;
	}

	/// <summary>
	/// Analytics are queued only when the network test fails. The type and the value are both
	/// URL-escaped.
	/// </summary>
	IEnumerator SubmitAnalyticsData(string typeid, string data)
	{
		//Test if we have a valid network connection and return if not
		WWW networkTest = new WWW("http://gameserver.example/ninjahoodie/NetworkTest.txt");
		yield return networkTest;
		if(networkTest.error != null || networkTest.text != "OK")
		{
			QueueRequest(currentBaseURL + 
			             "analytics.php" +
			             "?type=" + WWW.EscapeURL(typeid) + 
			             "&val=" + WWW.EscapeURL(data));
			yield return null;
		}
		else
		{
			WWW request = new WWW(currentBaseURL + 
			                                   "analytics.php" +
			                                   "?type=" + WWW.EscapeURL(typeid) + 
			                                   "&val=" + WWW.EscapeURL(data));
			yield return request;
		}
		yield return null;
	}


	/// <summary>
	/// Nothing is queued here. A failed or refused registration is tried again only when this
	/// coroutine next runs from Start. A reply of "0" marks the device registered and saves that
	/// flag.
	/// </summary>
	IEnumerator SubmitDeviceData()
	{
		//Register the device if its not already
		if(!PersistentGameData.deviceRegisteredWithServer)
		{
			WWW networkTest = new WWW("http://gameserver.example/ninjahoodie/NetworkTest.txt");
			yield return networkTest;
			if(networkTest.error != null || networkTest.text != "OK")
			{
				//No valid network connection
				yield return null;
			}
			else
			{
				WWW request = new WWW(currentBaseURL + 
				                                   "register_device.php" +
				                                   "?devid=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier) + 
				                                   "&devos=" + WWW.EscapeURL(SystemInfo.operatingSystem) + 
				                                   "&devmod=" + WWW.EscapeURL(GetDeviceModel()) +
				                                   "&devlang=" + WWW.EscapeURL(Application.systemLanguage.ToString()));
				yield return request;
				if(request.text == "0")
				{
					PersistentGameData.deviceRegisteredWithServer = true;
					PersistentGameData.SaveAnalyticsSettings();
				}
			}
		}
		yield return null;
	}
	
	/// <summary>
	/// Uses the iPhone generation name unless it reads "Unknown", and then uses the generic device
	/// model string.
	/// </summary>
	private string GetDeviceModel()
	{
		//Get the device model, iphone or ipad only, else get device model name
		if(iPhoneSettings.generation.ToString() != "Unknown")
		{
			return iPhoneSettings.generation.ToString();
		}
		else
		{
			return SystemInfo.deviceModel;
		}
	}
	
	
	/// <summary>
	/// Once per second of scaled time, records how many frames passed since the last sample.
	/// Example: frameCount moves from 1000 to 1030, so the sample is 30. WaitForSeconds follows
	/// Time.timeScale, so no samples are taken while timeScale is 0.
	/// </summary>
	IEnumerator CountFPS()
	{
		while(true)
		{
			currentFrameRate = Time.frameCount - lastFrameCount;
			lastFrameCount = Time.frameCount;
			framerateCounter += currentFrameRate;
			framerateCounts++;
			yield return new WaitForSeconds(1f);
		}
	}
}
