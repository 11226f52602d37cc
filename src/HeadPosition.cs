using UnityEngine;

#pragma warning disable 649

//NOTICE: This script is supposed to be attached to a sprite or child to objects which may be flipped to mess up the implied "forward" of the object
public class HeadPosition : MonoBehaviour {
    //NOTICE: These fields are required in the Serialized_InitComponent, which Serializes them and their types to save and load entities from files
    public Vector2 dirOverride;
    /// <summary>
    /// The override direction only applies when this flag is set.
    /// </summary>
    public bool useOverrideX;
    public bool flipX;
    /// <summary>
    /// Forces the flip regardless of the flipX value.
    /// </summary>
    public bool forceFlipX; //Overrides

}
