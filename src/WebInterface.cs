/*
 * Mouse and keyboard input that is kept only in the editor or web player; elsewhere its GameObject
 * is destroyed in Awake. In scene 1 a click saves a new level start from the current comic and
 * fades to it. In other scenes mouse movement drives the camera, buttons shoot and block, and keys
 * freeze time, hide the weapons interface, fade back to scene 1, or release the cursor and remove
 * this component. Update uses the references Start caches, so those scenes need a Player-tagged
 * object, a main camera with CameraControl and a GUI/Weapons Interface object.
 */
using UnityEngine;

public class WebInterface : MonoBehaviour {
	public float mouseSensitivityX = 5.0f;
	public float mouseSensitivityY = 5.0f;
	public bool lockMouseToMiddleOfScreen = true;
	public bool showMouse = false;
	
	private WeaponController weaponScript;
	private CameraControl cameraScript;
	private WeaponsInterface weaponsInterfaceScript;
	private bool frozen = false;
	private bool interfaceDisabled = false;
	
	void Awake () {
		if (!(Application.isEditor || Application.isWebPlayer)) {
			// Destroys the whole GameObject, not just this component.
			Destroy(gameObject);
		}
	}
	
	void Start () {
		if (Application.loadedLevel != 1) {
			weaponScript = GameObject.FindWithTag("Player").GetComponent<WeaponController>();
			cameraScript = Camera.main.GetComponent<CameraControl>();
			weaponsInterfaceScript = GameObject.Find ("GUI/Weapons Interface").GetComponent<WeaponsInterface>();
		}
		
		
		Screen.lockCursor = lockMouseToMiddleOfScreen;
		Screen.showCursor = showMouse;
	}
	
	// Update is called once per frame
	void Update () {
		if (Application.loadedLevel == 1) {
			if (Input.GetMouseButtonUp(0) && GetComponent<FadeOut>() == null) {
				// A click starts the level that follows the current comic and advances the comic
				// index by one before fading to that level; clicks during the fade are ignored.
				ComicBrowserPlane browser = Camera.main.GetComponent<ComicBrowserPlane>();
				// With comic 2, stores comics[2].levelAfterComic as level and 3 as comic; the fade
				// then reads that stored level as its target.
				PersistentGameData.NewLevelSave(browser.comics[PersistentGameData.comic].levelAfterComic, (PersistentGameData.comic+1));
				FadeOut fade = gameObject.AddComponent<FadeOut>();
				fade.levelNumberToSwitchTo = PersistentGameData.level;
			}
		} else {
			// Vertical mouse movement goes first and horizontal second, each scaled by its own
			// sensitivity.
			cameraScript.OverrideCameraControls(Input.GetAxis("Mouse Y") * mouseSensitivityY, Input.GetAxis("Mouse X") * mouseSensitivityX);

			// Shooting fires on left-button release, blocking on right-button press.
			if (Input.GetMouseButtonUp(0)) {
				weaponScript.Shoot();
			}
			if (Input.GetMouseButtonDown(1)) {
				weaponScript.Block();
			}
			
			
			// Cheat keys
			if (Input.GetKeyDown(KeyCode.P)) {
				// frozen tracks the toggle; scale 0 stops time-scaled updates until P is pressed
				// again.
				if (frozen) {
					Time.timeScale = 1.0f;
				} else {
					Time.timeScale = 0.0f;	
				}
				frozen = !frozen;
			}
			
			if (Input.GetKeyDown(KeyCode.U)) {
				// interfaceDisabled mirrors the enabled state so U flips it back and forth.
				if (interfaceDisabled) {
					weaponsInterfaceScript.enabled = true;
				} else {
					weaponsInterfaceScript.enabled = false;
				}
				interfaceDisabled = !interfaceDisabled;
			}
			
			if (Input.GetKeyDown(KeyCode.Space)) {
				// Space fades to scene 1, the same target EndOfChapterController uses.
				FadeOut fade = gameObject.AddComponent<FadeOut>();
				fade.levelNumberToSwitchTo = 1;
			}
			
			if (Input.GetKeyDown(KeyCode.X)) {
				// Restores a free, visible cursor before removing only this component, which ends
				// all of its input handling while the GameObject stays.
				Screen.lockCursor = false;
				Screen.showCursor = true;
				Destroy(this);
			}
		}
	}
}
