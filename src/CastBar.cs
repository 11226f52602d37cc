/*
 * Drives a small bar that follows a ChaosStopwatch's progress for a cast. StartCast launches a
 * coroutine that reads the stopwatch percentage each frame and sets the fill. EndCast hides the
 * bar and ends the loop, and ForceQuitCasting makes the loop exit early. The stillCasting and
 * forceQuitCasting flags are the only link between these public calls and the running coroutine.
 */
using UnityEngine;
using System.Collections;

public class CastBar : MiniUIBar 
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get
		{
			// The prefab is loaded from the bundle on first access and then kept in the static
			// field.
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/UI/CastBar.prefab"));
		}
	}

	private static Color defaultCastColor = new Color(0f, 0.6f, 1f, 0.8f);
	private static Color defaultFinishColor = Color.green;

	private Canvas canvas;

	private bool stillCasting = false;
	// this will basically force to quit casting the bar before it finishes
	private bool forceQuitCasting = false;

	public override void Awake()
	{
		base.Awake();
		uiBarImage.enabled = false;
		canvas = GetComponent<Canvas>();
	}

	public void StartCast(int givenSWID, bool givenStatus)
	{
		// No coroutine starts while the UI is hidden or the object is inactive, since Unity can't
		// run coroutines on an inactive object.
		if (GameController.hideUI || !gameObject.activeSelf)
			return;

		forceQuitCasting = false;
		stillCasting = true;
		StartCoroutine(CastBarStart(givenSWID, givenStatus));
	}

	public void EndCast()
	{
		forceQuitCasting = false;
		stillCasting = false;
		uiBarImage.enabled = false;
		canvas.enabled = false;
	}

	public void ForceQuitCasting()
	{
		if (stillCasting)
		{
			forceQuitCasting = true;
		}
	}

	private void OnDisable()
	{
		EndCast();
	}

	private IEnumerator CastBarStart(int givenSWID, bool givenStatus)
	{
		canvas.enabled = true;
		uiBarImage.enabled = true;
		uiBarImage.color = defaultCastColor;
		
		float timePercentage = 0f;

		bool finishedCasting = false;


		while (stillCasting)
		{
			if (!finishedCasting)
			{
				timePercentage = ChaosStopwatch.GetTimePercentage(givenSWID);

				// With givenStatus true the bar fills up, otherwise it drains: at 0.25 progress
				// the fill is 0.25 or 0.75.
				SetFillValue(givenStatus ? timePercentage : 1f - timePercentage);

				if (timePercentage >= 1f)
				{
					finishedCasting = true;


					// A filling bar turns green and stays shown until stillCasting is cleared; a
					// draining bar hides itself as soon as it empties.
					if (givenStatus)
					{
						uiBarImage.color = defaultFinishColor;
					}
					else
					{
						EndCast();
						yield break;
					}
				}
			}

			if (forceQuitCasting)
			{
				// The loop exits without calling EndCast, so the bar stays visible at its last
				// fill until EndCast or OnDisable hides it.
				forceQuitCasting = false;
				yield break;
			}

			yield return null;
		}
		
		EndCast();

		yield break;
	}

}
