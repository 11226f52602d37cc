/*
 * Steps through every loaded dialog for testing. Each press of 5 shows the next message of the
 * current entry. The press after its last message shows nothing and moves on to the next entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogTester : MonoBehaviour
{
    private int dialogIndex;
    private int msgIndex;
    private List<DialogEntry> entries;
	void Start()
    {
		// A copy of the dictionary's values taken once, so their order fixes the order of
		// dialogIndex.
		entries = new List<DialogEntry>(DialogManager.dialogDict.Values);
    }
	
	void Update()
    {
		if (Input.GetKeyDown(KeyCode.Alpha5))
        {
			if(msgIndex < entries[dialogIndex].messages.Length)
            {
                GameUI.dialogManager.DisplayDialog(entries[dialogIndex].ID, msgIndex);
                msgIndex++;
                Debug.Log(entries[dialogIndex].ID + " - " + msgIndex);
            }
            else
            {
                msgIndex = 0;
                dialogIndex++;
            }
        }
    }
}
