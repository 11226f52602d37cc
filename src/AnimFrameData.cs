/*
 * Stores one animation's named frame ranges keyed by name and keeps them linked in start-frame
 * order. Add and Remove change the dictionary and then call ResortSections, which rebuilds the
 * ordered name array, the prev/next links, each sectionIndex and firstAnimSection, so these stay
 * consistent only if edits go through those methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class AnimFrameData
{
    public string animName = string.Empty;
    public int totalFrameCount = 30;
    public int framesPerSecond = 60;

    public AnimSection firstAnimSection;

    public Dictionary<string, AnimSection> sections;
    // Used to maintain order in seq
    public string[] orderedSectionNames;

    public AnimFrameData(string newAnimName, int newTotalFrameCount = 30, int newFPS = 60)
    {
        animName = newAnimName;
        totalFrameCount = newTotalFrameCount;
        framesPerSecond = newFPS;
        sections = new Dictionary<string, AnimSection>();
        orderedSectionNames = null;
    }

    /// <summary>
    /// Deep-copies each section and then relinks, because AnimSection's copy constructor keeps
    /// prev/next references that still point at the source's sections.
    /// </summary>
    public AnimFrameData(AnimFrameData newAnimFrameData)
    {
        sections = new Dictionary<string, AnimSection>();
        animName = newAnimFrameData.animName;
        totalFrameCount = newAnimFrameData.totalFrameCount;
        framesPerSecond = newAnimFrameData.framesPerSecond;
        orderedSectionNames = new string[newAnimFrameData.sections.Keys.Count];

        foreach (var pair in newAnimFrameData.sections)
        {
            sections[pair.Key] = new AnimSection(pair.Value);
        }

        if (newAnimFrameData.firstAnimSection != null)
        {
            // Looked up by name so the copy points at its own section; ResortSections then sets it
            // again to the earliest section.
            firstAnimSection = sections[newAnimFrameData.firstAnimSection.name];
        }
        ResortSections();
    }

    public void Add(AnimSection newSection)
    {
        if (newSection.startFrame > newSection.endFrame)
        {
            throw new Exception("Invalid frame range for " + newSection.name + " (" + newSection.startFrame + ", " + newSection.endFrame + ") ");
        }

        foreach (var sectionPair in sections)
        {
            AnimSection section = sectionPair.Value;
            // Rejects a new section whose start or end falls inside an existing one, or that encloses
            // one; endpoints are
            // inclusive, so sharing a boundary frame throws.
            if ((newSection.startFrame >= section.startFrame && newSection.startFrame <= section.endFrame) || (newSection.endFrame >= section.startFrame && newSection.endFrame <= section.endFrame) || (newSection.startFrame <= section.startFrame && newSection.endFrame >= section.endFrame))
            {
                throw new Exception("Overlapping anim timings! " + section.name + " (" + section.startFrame + ", " + section.endFrame + ") " + newSection.name + " (" + newSection.startFrame + ", " + newSection.endFrame + ") ");
            }
        }

        // Normalized times are fractions of totalFrameCount, for example frames 15 to 30 of 30
        // give 0.5 and 1.0.
        newSection.RecalcNormalizedTime(totalFrameCount);

        // A duplicate name replaces the old entry, but only if the new range does not overlap the
        // old one's, since the check above also compares against it.
        sections[newSection.name] = newSection;
        ResortSections();
    }

    public void ResortSections()
    {
        // Sorting is by startFrame alone; the overlap check in Add keeps start frames distinct.
        KeyValuePair<string, AnimSection>[] orderedSections = sections.OrderBy(s => s.Value.startFrame).ToArray();

        orderedSectionNames = new string[orderedSections.Length];

        AnimSection prevAnimSection = null;
        for (int i = 0; i < orderedSections.Length; i++)
        {
            string sectionName = orderedSections[i].Key;
            orderedSectionNames[i] = sectionName;

            AnimSection currAnimSection = sections[sectionName];
            // Links are cleared first so the first section ends with no previous link and the last
            // with no next link.
            currAnimSection.prevAnimSectionName = string.Empty;
            currAnimSection.nextAnimSectionName = string.Empty;
            currAnimSection.prevAnimSection = null;
            currAnimSection.nextAnimSection = null;

            if (prevAnimSection != null)
            {
                currAnimSection.prevAnimSectionName = prevAnimSection.name;
                currAnimSection.prevAnimSection = prevAnimSection;

                prevAnimSection.nextAnimSectionName = sectionName;
                prevAnimSection.nextAnimSection = currAnimSection;
            }
            currAnimSection.sectionIndex = i;
            prevAnimSection = currAnimSection;

            // If the dictionary is empty the loop does not run, so firstAnimSection keeps its
            // previous value.
            if (i == 0)
            {
                firstAnimSection = currAnimSection;
            }
        }
    }

    public void Remove(string name)
    {
        sections.Remove(name);
        ResortSections();
    }

    public void Print()
    {
        Debug.Log(" ---- " + animName + " Frame Data ----");
        // Lists the sections in dictionary order, and then the chain in start-frame order.
        foreach (var sectionPair in sections)
        {
            AnimSection section = sectionPair.Value;
            Debug.Log(section.name + ": Frames (" + section.startFrame + ", " + section.endFrame + ") Normalized Times: (" + section.startNormalizedTime + ", " + section.endNormalizedTime + ") Speed: " + section.speed);
        }


        string sectionOrderString = string.Empty;
        for (int i = 0; i < this.orderedSectionNames.Length; i++)
        {
            sectionOrderString += this.orderedSectionNames[i] + " -> ";
        }
        sectionOrderString += " END!";
        Debug.Log(sectionOrderString);
        Debug.Log(" ------------------------------");
    }
}
