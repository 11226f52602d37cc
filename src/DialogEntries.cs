/*
 * Holds serializable dialog data: DialogEntries wraps an array of DialogEntry, and each entry
 * pairs an ID with messages read through a cursor. Initialize fills unset message fields from
 * earlier messages. GetMessage returns the message at the cursor and advances it. IsValidIndex
 * checks range and can move the cursor; the property setter, ResetToIndex and GetMessageAtIndex
 * rely on it.
 */
using UnityEngine;
using System;

[System.Serializable]
public class DialogEntries
{
  public DialogEntry[] entries;
}

[System.Serializable]
public class DialogEntry
{
  public string ID;
  public DialogMessage[] messages;
  private int currentIndex;

  public DialogEntry(int startingIndex = 0)
  {
    // The starting index is used only when it is in range; otherwise the cursor becomes -1, which
    // GetMessage treats as finished. When messages is not set yet, the starting index is kept
    // unchecked.
    currentIndex = 0;

    if (messages == null)
      currentIndex = startingIndex;
    else if (!IsValidIndex(startingIndex, true))
      currentIndex = -1;
  }

  /// <summary>
  /// A showOptions of -1 means unset: the first message defaults to 0, and later ones inherit their
  /// predecessor's value, so [2, -1, -1] becomes [2, 2, 2]. Null speaker IDs inherit the previous
  /// message's ID. leftActive and rightActive are always copied from the first message.
  /// </summary>
  public void Initialize()
  {
    for (int i = 0; i < messages.Length; i++)
    {
      if (i == 0)
      {
        if (messages[i].showOptions == -1)
          messages[i].showOptions = 0;
      }
      else
      {
        messages[i].leftActive = messages[0].leftActive;
        messages[i].rightActive = messages[0].rightActive;

        if (messages[i].showOptions == -1)
          messages[i].showOptions = messages[i - 1].showOptions;

        if (messages[i].leftSpeakerID == null)
          messages[i].leftSpeakerID = messages[i-1].leftSpeakerID;

        if (messages[i].rightSpeakerID == null)
          messages[i].rightSpeakerID = messages[i-1].rightSpeakerID;
      }
    }
  }

  public int CurrentIndex
  {
    get
    {
      return currentIndex;
    }
    // Out-of-range values are ignored and leave the cursor unchanged.
    set
    {
      if (IsValidIndex(value))
        currentIndex = value;
    }
  }
  /// <summary>
  /// With 3 messages, the cursor reads 3 after the third GetMessage call, making this true.
  /// </summary>
  public bool ScriptEnd
  {
    get
    {
      return currentIndex >= messages.Length;
    }
  }
  /// <summary>
  /// With setIndex true, a valid index also moves the cursor there; otherwise the cursor stays put.
  /// </summary>
  public DialogMessage GetMessageAtIndex(int requestedIndex, bool setIndex=false)
  {
    if (IsValidIndex(requestedIndex, setIndex))
      return messages[requestedIndex];

    return null;
  }

  /// <summary>
  /// Returns the message at the cursor and then advances it; once out of range, it returns null
  /// without moving.
  /// </summary>
  public DialogMessage GetMessage()
  {
    if (IsValidIndex(currentIndex))
    {
      currentIndex++;
      return messages[currentIndex - 1];
    }

    return null;
  }

  public void Reset()
  {
    ResetToIndex(0);
  }

  /// <summary>
  /// Moves the cursor only when givenIndex is in range and reports whether it did.
  /// </summary>
  public bool ResetToIndex(int givenIndex)
  {
    return IsValidIndex(givenIndex, true);
  }

  private bool IsValidIndex(int givenIndex, bool setIndexIfValid=false)
  {
    if (givenIndex >= 0 && givenIndex < messages.Length)
    {
      if (setIndexIfValid)
        currentIndex = givenIndex;

      return true;
    }

    return false;
  }
}
