using UnityEngine;

/// <summary>
/// One named frame range of an animation, linked to its neighbours in start-frame order by
/// AnimFrameData.
/// </summary>
public class AnimSection
{
    // Name of this animation section
    public string name;

    // Start Frame of this animation section
    public int startFrame;

    // End Frame of this animation section
    public int endFrame;

    // Start frame in terms of the percentage of the overall animation its at
    public float startNormalizedTime;

    // End frame in terms of the percentage of the overall animation its at
    public float endNormalizedTime;

    // Name of the anim section previous to this animation section
    public string prevAnimSectionName;

    // Name of the anim section after to this animation section
    public string nextAnimSectionName;

    // Public reference to the anim section attached to this anim section
    public AnimSection prevAnimSection;

    // Public reference to the anim section attached to this anim section
    public AnimSection nextAnimSection;

    // Identifier number for this anim section
    public int sectionIndex;

    // How fast the animation will be at play
    public float speed = 1;

    /// <summary>
    /// Copies the neighbour references as they are, so they still point at the source's sections
    /// until the owner calls ResortSections.
    /// </summary>
    public AnimSection(AnimSection animSection)
    {
        this.name = animSection.name;
        this.startFrame = animSection.startFrame;
        this.endFrame = animSection.endFrame;
        this.startNormalizedTime = animSection.startNormalizedTime;
        this.endNormalizedTime = animSection.endNormalizedTime;
        this.prevAnimSectionName = animSection.prevAnimSectionName;
        this.nextAnimSectionName = animSection.nextAnimSectionName;
        this.prevAnimSection = animSection.prevAnimSection;
        this.nextAnimSection = animSection.nextAnimSection;
        this.sectionIndex = animSection.sectionIndex;
        this.speed = animSection.speed;
    }

    /// <summary>
    /// Reset runs first so link and speed fields start from their defaults before the range is set.
    /// </summary>
    public AnimSection(string newName, int newStartFrame, int newEndFrame)
    {
        Reset();

        name = newName;
        startFrame = newStartFrame;
        endFrame = newEndFrame;
    }

    /// <summary>
    /// Example: frames 15 to 30 of 60 give 0.25 to 0.5. totalFrameCount must not be zero.
    /// </summary>
    public void RecalcNormalizedTime(int totalFrameCount)
    {
        startNormalizedTime = startFrame / (float)totalFrameCount;
        endNormalizedTime = endFrame / (float)totalFrameCount;
    }

    public void Reset()
    {
        name = string.Empty;
        startFrame = 0;
        // Default range is 0 to 30, matching AnimFrameData's default total of 30 frames.
        endFrame = 30;
        startNormalizedTime = 0;
        endNormalizedTime = 1;
        prevAnimSectionName = string.Empty;
        nextAnimSectionName = string.Empty;
        prevAnimSection = null;
        nextAnimSection = null;
        sectionIndex = 0;
        speed = 1f;
    }
}
