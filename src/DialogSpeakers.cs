/*
 * Groups speaker definitions into one serializable array holder.
 */
using UnityEngine;
using System;

[System.Serializable]
public class DialogSpeakers
{
    public DialogSpeakerInfo[] speakers;
}
