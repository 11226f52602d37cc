/*
 * Shows the skill store as up to two copies of a main window prefab, the left half for the first
 * player and the right half for the second. Load creates any missing window once, then activates
 * the window for the loading player and gives it that player from GameController.playerScripts.
 * Update hides the whole store as soon as neither window is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillStoreUI : StoreUI
{
	private GameObject mainWindowPrefab;

	private MainWindow p1Window;
	private RectTransform p1RectTrans;

	private MainWindow p2Window;
	private RectTransform p2RectTrans;

	private void Awake()
	{
		mainWindowPrefab = ChaosBundle.Get("Assets/Prefabs/UI/SkillStore/MainWindow.prefab");
	}

	public override void Load(Player plyr)
	{
		base.Load(plyr);

		GameObject mainWindow;

		if (p1Window == null)
		{
			mainWindow = Instantiate(mainWindowPrefab, Vector3.zero, Quaternion.identity);

			mainWindow.transform.SetParent(transform);
			p1RectTrans = mainWindow.GetComponent<RectTransform>();
			RepositionWindow(p1RectTrans, 1);

			p1Window = mainWindow.GetComponent<MainWindow>();
			p1Window.gameObject.SetActive(false);
		}

		if (p2Window == null)
		{
			mainWindow = Instantiate(mainWindowPrefab, Vector3.zero, Quaternion.identity);
			
			mainWindow.transform.SetParent(transform);
			p2RectTrans = mainWindow.GetComponent<RectTransform>();
			RepositionWindow(p2RectTrans, 2);

			p2Window = mainWindow.GetComponent<MainWindow>();
			p2Window.gameObject.SetActive(false);
		}

		// Player ID 0 uses the left window, and any other ID uses the right one.
		if (plyr.playerID == 0)
		{
			p1Window.gameObject.SetActive(true);
			p1Window.currentPlayer = GameController.playerScripts[0];
		}
		else
		{
			p2Window.gameObject.SetActive(true);
			p2Window.currentPlayer = GameController.playerScripts[1];
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (p1Window != null)
			if (p1Window.gameObject.activeSelf)
				return;

		if (p2Window != null)
			if (p2Window.gameObject.activeSelf)
				return;
		
		gameObject.SetActive(false);
	}

	private void RepositionWindow(RectTransform trans, int position)
	{
		Vector2 min = Vector2.zero, max = Vector2.zero;

		// Left half
		if (position == 1)
		{
			min = Vector2.zero;
			max = new Vector2(0.5f, 1.0f);
		}
		// Right half
		else if (position == 2)
		{
			min = new Vector2(0.5f, 0.0f);
			max = Vector2.one;
		}
		else if (position == 3)
		{
			min = new Vector2(0.25f, 0.0f);
			max = new Vector2(0.75f, 1.0f);
		}

		trans.anchorMin = min;
		trans.anchorMax = max;
		// Zero offsets make the window fill its anchor area exactly.
		trans.offsetMin = Vector2.zero;
		trans.offsetMax = Vector2.zero;
	}
}
