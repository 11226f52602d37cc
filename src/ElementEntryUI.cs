/*
 * Button callback target: ElementEntryUI sets wasPressed, which ElementSelectionUI polls and
 * clears in Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElementEntryUI : MonoBehaviour
{
	public void ElementSelected()
	{
		this.wasPressed = true;
	}

	public ElementType element;

	public bool wasPressed;
}
