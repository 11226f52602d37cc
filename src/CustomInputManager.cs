/*
 * Declares controller platform families and button layout types as plain enums numbered from zero.
 */
using Rewired;
using UnityEngine;

public enum ControllerPlatform { PS4, Switch, Xbox }
public enum ControllerLayoutType { TypeA, TypeB, L1R1BumpersR3Stick }
