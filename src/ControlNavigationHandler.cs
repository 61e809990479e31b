/*
 * Drives controller-style UI navigation: it picks the first selected button when a UI state
 * becomes active and draws a highlight over the selected button. In Awake it becomes the static
 * Instance and persists across scene loads. It also reads a JSON table that maps a state or scene
 * name to the index of the button to select first. SetNewStateName applies that table to a given
 * state. Update watches the event system's selected object each frame: when the selection changes
 * it plays a select sound and moves the highlight, and when no non-touch device is active it hides
 * the highlight.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Zenject;

public class ControlNavigationHandler : MonoBehaviour {
    [Inject]
    protected GameManager gameManager;

    [Inject]
    protected AudioController audioController;

    [SerializeField]
    GameObject perfabHighlight;
    [SerializeField]
    int sizeOver = 15;
    /// <summary>
    /// These world-space offsets are added to the highlight position only for buttons named Close
    /// or SignUp.
    /// </summary>
    [SerializeField]
    Vector3 deltaClose;
    [SerializeField]
    Vector3 deltaSignUp;
    GameObject highLightObject;

	private const string controlnavigationfile = "Configs/controlnavigationfile";

	public GameManager GameManager {
		get { return gameManager; }
		set { gameManager = value; }
	}
	public AudioController AudioController {
		get { return audioController; }
		set { audioController = value; }
	}
	
	private GameObject currentState;
    private GameObject currentButton;

	/// <summary>
	/// Maps a state name to the button index parsed in UpdateControlNavigate. For a state named
	/// Canvas, the key is the active scene's name instead.
	/// </summary>
	private Dictionary<string,object> listBtnInStateDefault;
    private static ControlNavigationHandler _instance;
    public static ControlNavigationHandler Instance
    {
        get { return _instance; }
    }
    // Use this for initialization
    void Awake()
    {
        DontDestroyOnLoad(this);

		// Instance always points at whichever handler woke last.
		_instance = this;
		LoadBaseData();
		SceneManager.sceneLoaded += OnChangeCamera;

    }

	/// <summary>
	/// The sceneLoaded handler registered in Awake; it re-binds the canvas to the new scene's main
	/// camera.
	/// </summary>
	void OnChangeCamera(UnityEngine.SceneManagement.Scene scene, LoadSceneMode loadscenemode){
		GetComponent<Canvas>().worldCamera = Camera.main;
    }
    /// <summary>
    /// Create Highlight Object
    /// </summary>
    void UpdateHighLightObject(GameObject a_object)
    {
        // Passing null hides the highlight and clears the selection. The highlight is still
        // created if it is missing, and it is re-parented to this persistent object rather than
        // left under the last button.
        currentButton = a_object;
        if (a_object == null)
        {
            if (highLightObject == null)
            {
                highLightObject = Instantiate(perfabHighlight);
            }

            highLightObject.SetActive(false);
            highLightObject.transform.SetParent(this.transform);

            EventSystemV2.ESV2.SetSelectedGameObject(null);
        }
        else
        {

            if (highLightObject == null)
            {
                highLightObject = Instantiate(perfabHighlight);
            }
            highLightObject.SetActive(true);
            // Scrolling follows the selection only when there is no touch or mouse press and the
            // state is not the root Canvas. currentState must already have been set through
            // SetNewStateName.
            if (Input.touchCount == 0 && !Input.GetMouseButton(0) && currentState.name != "Canvas")
            {
                CheckAndScrollFocus(a_object);  
            }
            // Parenting the highlight under the button, with anchors stretched from 0 to 1, makes
            // it follow the button's rect.
            highLightObject.transform.SetParent(a_object.transform);
            
            RectTransform rtf = a_object.GetComponent<RectTransform>();
            highLightObject.GetComponent<RectTransform>().pivot = rtf.pivot;


            highLightObject.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
            highLightObject.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
            highLightObject.transform.localScale = Vector3.one;
            highLightObject.GetComponent<RectTransform>().position = a_object.transform.position;
            

            if(a_object.name == "Close")
            {
                RectTransform rtfHighlight = highLightObject.GetComponent<RectTransform>();
                rtfHighlight.position += deltaClose;
            }
            else if(a_object.name == "SignUp")
            {
                RectTransform rtfHighlight = highLightObject.GetComponent<RectTransform>();
                rtfHighlight.position += deltaSignUp;
            }

            highLightObject.GetComponent<RectTransform>().sizeDelta = Vector2.one * sizeOver;
        }
    }

    private ScrollRect sr;
    private Button[] buttons;

    private void CheckAndScrollFocus(GameObject a_object)
    {
        ScrollRect scrollRectTemp = null;
        // The button is expected to sit under a content object whose parent holds the ScrollRect.
        if (a_object.transform.parent.parent == null)
            return;
        scrollRectTemp = a_object.transform.parent.parent.GetComponent<ScrollRect>();
        if (scrollRectTemp != null)
        {
            // The button list is cached for each ScrollRect and is rebuilt when the focus moves to
            // a different scroll view or to a button that the cached list does not hold.
            if (sr != scrollRectTemp || System.Array.IndexOf(buttons, a_object.GetComponent<Button>()) < 0)
            {
                sr = scrollRectTemp;

                buttons = a_object.transform.parent.GetComponentsInChildren<Button>();
            }
        }
        else
            return;

        float index = System.Array.IndexOf(buttons, a_object.GetComponent<Button>());

        // Maps the button's list position to a scroll position, where 1 is the top and 0 is the
        // bottom. With 5 buttons, index 2 gives 1 - 2/4 = 0.5. Max(1, ...) keeps a one-button list
        // from dividing by zero, so index 0 gives 1.
        sr.verticalNormalizedPosition = 1f - index / Mathf.Max(1, buttons.Length-1);
    }

    private bool istouching = true;
	private void Update(){
        // The highlight is tracked only while the active device's name is neither None nor Touch
        // Input Device. Otherwise a visible highlight is hidden once, because currentButton
        // becomes null.
        if (EventSystemV2.ESV2 != null && InControl.InputManager.ActiveDevice.Name != "None" && InControl.InputManager.ActiveDevice.Name != "Touch Input Device")
        {
            // Comparing against currentButton means the sound and the highlight move happen once
            // per selection change, not every frame.
            if (EventSystemV2.ESV2.currentSelectedGameObject != null && currentButton != EventSystemV2.ESV2.currentSelectedGameObject)
            {
                if (gameManager.SOUND_ENABLE)
                {
                    AudioController.PlaySfx(SFX_ID.SELECT);
                }

                UpdateHighLightObject(EventSystemV2.ESV2.currentSelectedGameObject);
            }
        }
        else
        {
            if(currentButton != null)
            UpdateHighLightObject(null);
        }
	}

    public void SetNewStateName(GameObject a_state)
    {
        currentState = a_state;
        UpdateControlNavigate(currentState);
    }

    //Load data With File Control Navigate
	bool LoadBaseData(){
		TextAsset textConfigAsset = Resources.Load(controlnavigationfile) as TextAsset;
		
		// An empty config deactivates the whole handler object, which also stops Update.
		if(textConfigAsset.text == string.Empty){
			this.gameObject.SetActive(false);
			return false;
		}

		// If the text is not a JSON object, the cast yields null and false is returned.
		listBtnInStateDefault = MiniJSON.Json.Deserialize(textConfigAsset.text) as Dictionary<string,object>;
		if(listBtnInStateDefault == null){
			return false;
		}
		return true;
	}
	//Update Control Navigate by State
	bool UpdateControlNavigate(GameObject a_state){
		Button[] listBtn = a_state.GetComponentsInChildren<Button>();
		string stateName = a_state.name;
		// The root Canvas state is looked up by the active scene's name.
		if(stateName == "Canvas")
		{
			stateName = SceneManager.GetActiveScene().name;
		}
		try{
			int index = -1;
			// A missing key throws, and the catch swallows it, leaving the selection unchanged. A
			// value that is not an int parses to 0, so the first button is chosen. A negative
			// value clears the selection.
			int.TryParse(listBtnInStateDefault[stateName].ToString(),out index);
			if(index >= 0){
				// An index past the end clamps to the last button; for example, index 7 with 4
				// buttons selects index 3. With no buttons the index becomes -1, and the access
				// throws into the catch.
				if(index > listBtn.Length - 1) index = listBtn.Length -1;
				// firstSelectedGameObject is always set, but the live selection changes only when
				// the active device's name is not None.
				if (InControl.InputManager.ActiveDevice.Name != "None")
				{
					EventSystemV2.ESV2.SetSelectedGameObject(listBtn[index].gameObject);
				}
				EventSystemV2.ESV2.firstSelectedGameObject = listBtn[index].gameObject;
			}else{
				EventSystemV2.ESV2.SetSelectedGameObject(null);
				EventSystemV2.ESV2.firstSelectedGameObject = null;
			}
		}catch(System.Exception){
		}

		// Every path returns false, so the result cannot signal success.
		return false;
	}

}
