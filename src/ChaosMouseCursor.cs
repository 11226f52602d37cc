/*
 * Keeps one persistent cursor object that draws a custom cursor image at the mouse position in
 * place of the system cursor. It hides both cursors after ten seconds without mouse movement or
 * clicks. Toggle switches between the custom image and the system cursor and records the choice in
 * customCursorDisabled. Show reads that flag to bring back whichever mode was in use before Hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChaosMouseCursor : MonoBehaviour 
{
	private static ChaosMouseCursor instance = null;
	public static ChaosMouseCursor Instance
	{
		get
		{
			return instance;
		}
	}
	
	private Image cursorImage;
	private Canvas canvas;
	
	public bool customCursorDisabled = true;
	
	private float idleCounter = 0f;
	private float idleHideThreshold = 10f;
	private bool hidden = false;
	
	private Vector3 lastInputPos;
	
	public bool Hidden
	{
		get
		{
			return hidden;
		}
	}
	
	private void Awake()
	{
		// A second copy, such as one in a newly loaded scene, destroys itself so the first
		// instance stays.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		
		DontDestroyOnLoad(gameObject);
		
		cursorImage = GetComponentInChildren<Image>();
		canvas = GetComponent<Canvas>();

		// Starts with the custom image on and the system cursor hidden.
		Toggle();
	}
	
	private void Update()
	{
		// Idle time isn't counted during loading, and lastInputPos isn't updated then either, so
		// the first frame after loading can count as movement.
		if (!LoadingScreen.loading)
			HandleCursorIdleTime();

		if (customCursorDisabled)
			return;

		cursorImage.transform.position = Input.mousePosition;
	}

	private void HandleCursorIdleTime()
	{
		//if mouse moved or was clicked
		if (lastInputPos != Input.mousePosition || 
		    Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
		{
			if (hidden) 
				Show();

			if (idleCounter != 0f)
				idleCounter = 0f;
		}
		else
			if (!hidden)
				
		{
			// The counter is checked before it grows, so hiding happens on the first still frame
			// after 10 seconds have built up.
			if (idleCounter >= idleHideThreshold)
				Hide();
			else
				idleCounter += Time.deltaTime;
		}


		lastInputPos = Input.mousePosition;
	}

	public void Hide()
	{
		
		Cursor.visible = false;
		cursorImage.enabled = false;
		
		hidden = true;
	}
	
	public void Show()
	{
		if (customCursorDisabled)
		{
			Toggle(false);
		}
		else
		{
			Toggle();
		}
		
		hidden = false;
	}
	
	public void Toggle(bool enable = true)
	{
		Cursor.lockState = CursorLockMode.Confined;

		if (enable)
		{
			Cursor.visible = false;
			cursorImage.enabled = true;
			
			customCursorDisabled = false;
			
			canvas.enabled = true;
		}
		else
		{
			Cursor.visible = true;
			cursorImage.enabled = false;
			
			customCursorDisabled = true;
			
			canvas.enabled = false;
		}
	}

	private void OnApplicationFocus(bool hasFocus)
	{
		if (hasFocus)
			StartCoroutine(OptionsMenu.SetCursorLock());
	}
}
