/*
 * Part of the water-dragon skill state. It holds the vectors and dragon reference, plays the PB
 * AoE animation on entry, and its constructor marks a signature variant and sets the animation
 * timings.
 */
using UnityEngine;

public partial class Player
{
    public partial class UseAquaDragon : SkillState
    {
        Vector2 ultVector;

        Vector2 currentPosition;

        AquaDragon currentAD;

        public override string OnEnterAnimStr { get { return parent.PBAoEAnimStr; } }

        public UseAquaDragon(FSM parentFSM, Player parentEntity) :
            base(
                staticID,
                parentFSM,
                parentEntity)
        {
            hasSignatureVariant = true;
            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }
    }
}
