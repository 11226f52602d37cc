/*
 * Describes one dialog line: optional left and right speakers, the message text and the confirm
 * and cancel labels. Speakers are stored as ID strings. LeftSpeaker and RightSpeaker turn each ID
 * into a DialogSpeakerInfo through DialogManager.speakerDict on first read and keep the result.
 * OverwriteSpeaker clears one side's cache so the next read looks up the new ID.
 */
using UnityEngine;
using System;

[System.Serializable]
public class DialogMessage
{
    public bool leftActive;
    /// <summary>
    /// Set once a lookup has run, even if it found nothing, so a missing ID is not searched for
    /// again.
    /// </summary>
    private bool leftSpeakerInitialized;
    private DialogSpeakerInfo _leftSpeaker;
    public bool rightActive;
    private bool rightSpeakerInitialized;
    private DialogSpeakerInfo _rightSpeaker;
    public string leftSpeakerID = "UndefinedSpeakerID";
    public string rightSpeakerID = "UndefinedSpeakerID";
    public string message = "Undefined message.";
    public int showOptions = -1;
    public string confirmText = "Yes";
    public string cancelText = "No";

    /// <summary>
    /// Copies only the public fields, so the copy's caches start empty and it resolves its speakers
    /// afresh on first read.
    /// </summary>
    public DialogMessage(DialogMessage givenMsg)
    {
        this.leftActive = givenMsg.leftActive;
        this.leftSpeakerID = givenMsg.leftSpeakerID;
        this.rightActive = givenMsg.rightActive;
        this.rightSpeakerID = givenMsg.rightSpeakerID;
        this.message = givenMsg.message;
        this.showOptions = givenMsg.showOptions;
        this.confirmText = givenMsg.confirmText;
        this.cancelText = givenMsg.cancelText;
    }

    public DialogSpeakerInfo LeftSpeaker
    {
        get {
            // A null ID skips the lookup but still marks this side as initialized, and an ID
            // missing from the dictionary caches null. Either way LeftSpeaker stays null until
            // OverwriteSpeaker resets the flag.
            if (leftSpeakerInitialized == false)
            {
                if (leftSpeakerID != null)
                    this._leftSpeaker = DialogManager.speakerDict.ContainsKey(leftSpeakerID) ? DialogManager.speakerDict[leftSpeakerID] : null;
                this.leftSpeakerInitialized = true;
            }

            return _leftSpeaker;
        }
    }

    public DialogSpeakerInfo RightSpeaker
    {
        get {
            if (rightSpeakerInitialized == false)
            {
                // Follows the same rule as LeftSpeaker.
                if (this.rightSpeakerID != null)
                    this._rightSpeaker = DialogManager.speakerDict.ContainsKey(rightSpeakerID) ? DialogManager.speakerDict[rightSpeakerID] : null;
                this.rightSpeakerInitialized = true;
            }

            return _rightSpeaker;
        }
    }

    /// <summary>
    /// Stores speakerID as the left or right speaker ID and clears the cached speaker so the next
    /// access looks it up again.
    /// </summary>
    public void OverwriteSpeaker(string speakerID, bool left = true)
    {
        if(left)
        {
            this.leftSpeakerID = speakerID;
            this._leftSpeaker = null;
            this.leftSpeakerInitialized = false;
        }
        else
        {
            this.rightSpeakerID = speakerID;
            this._rightSpeaker = null;
            this.rightSpeakerInitialized = false;
        }
    }
}
