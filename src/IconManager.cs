using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static look-ups for the icons and pictures that the UI shows by ID: arcana (skill) icons, relic
/// (item) icons, the title screen backgrounds, the museum paintings and single frames of the
/// wizard's sprite sheet. Each kind lives on one sprite sheet in the core bundle, read through
/// ChaosBundle the first time it is asked for (so ChaosBundle.LoadBundle must have run); a name
/// that the sheet lacks is loaded as its own asset beside the sheet (folder named like the sheet),
/// and the result is kept, so each name is looked up once.
/// </summary>
public static class IconManager
{
    /// <summary>
    /// The icon ID shown in place of an arcana that is not unlocked yet.
    /// </summary>
    public static string unavailableSkillName = "Unavailable";
    /// <summary>
    /// The icon ID shown for an empty relic ID (e.g. a locked relic in the relic chest).
    /// </summary>
    private static string unknownItemName = "Unknown";

    private static SpriteSheet skillIcons = new SpriteSheet("Assets/Sprites/UI/SkillIcons.png");
    private static SpriteSheet itemIcons = new SpriteSheet("Assets/Sprites/UI/ItemIcons.png");
    private static SpriteSheet paintings = new SpriteSheet("Assets/Sprites/Props/Paintings.png");
    private static SpriteSheet wizardSprites = new SpriteSheet("Assets/Sprites/Player/Wizard.png");

    /// <summary>
    /// Title backgrounds are whole pictures, one file each: TitleBG0.png ... TitleBG(bgCount-1).png.
    /// </summary>
    private static string bgPathPrefix = "Assets/Sprites/UI/TitleScreen/TitleBG";
    private static Dictionary<int, Sprite> bgSprites = new Dictionary<int, Sprite>();

    /// <summary>
    /// The icon of the arcana with this skill ID; "Disabled" and unavailableSkillName are icons of
    /// their own. A null or empty ID gives the unavailable icon.
    /// </summary>
    public static Sprite GetSkillIcon(string skillID)
    {
        return skillIcons.Get(string.IsNullOrEmpty(skillID) ? unavailableSkillName : skillID);
    }

    /// <summary>
    /// The icon of the relic with this item ID; a null or empty ID gives the unknown-relic icon.
    /// </summary>
    public static Sprite GetItemIcon(string itemID)
    {
        return itemIcons.Get(string.IsNullOrEmpty(itemID) ? unknownItemName : itemID);
    }

    /// <summary>
    /// A painting by name (e.g. "DoctorPainting").
    /// </summary>
    public static Sprite GetPainting(string paintingName)
    {
        return paintings.Get(paintingName);
    }

    /// <summary>
    /// One frame of the wizard's sprite sheet by frame name (e.g. "WizardDeadDown8").
    /// </summary>
    public static Sprite GetWizardSprite(string spriteName)
    {
        return wizardSprites.Get(spriteName);
    }

    /// <summary>
    /// The title background with this index; TitleScreen keeps the index within
    /// 0..TitleScreen.bgCount-1.
    /// </summary>
    public static Sprite GetBGSprite(int bgIndex)
    {
        if (!ChaosBundle.bundleLoaded)
        {
            return null;
        }
        Sprite sprite;
        if (!bgSprites.TryGetValue(bgIndex, out sprite) || sprite == null)
        {
            sprite = ChaosBundle.Get<Sprite>(bgPathPrefix + bgIndex + ".png");
            bgSprites[bgIndex] = sprite;
        }
        return sprite;
    }

    /// <summary>
    /// One sprite sheet: its sub-sprites by name, filled on first use.
    /// </summary>
    private class SpriteSheet
    {
        private string sheetPath;
        private string folderPath;
        private Dictionary<string, Sprite> sprites;

        public SpriteSheet(string givenSheetPath)
        {
            sheetPath = givenSheetPath;
            // "Assets/Sprites/UI/SkillIcons.png" -> "Assets/Sprites/UI/SkillIcons/"
            folderPath = givenSheetPath.Substring(0, givenSheetPath.LastIndexOf('.')) + "/";
        }

        public Sprite Get(string spriteName)
        {
            // Nothing to read before the core bundle is loaded.
            if (spriteName == null || !ChaosBundle.bundleLoaded)
            {
                return null;
            }

            if (sprites == null)
            {
                sprites = new Dictionary<string, Sprite>();
                Sprite[] sheetSprites = ChaosBundle.GetWithSubAssets<Sprite>(sheetPath);
                if (sheetSprites != null)
                {
                    foreach (Sprite sprite in sheetSprites)
                    {
                        if (sprite != null)
                        {
                            sprites[sprite.name] = sprite;
                        }
                    }
                }
            }

            Sprite result;
            if (!sprites.TryGetValue(spriteName, out result) || result == null)
            {
                result = ChaosBundle.Get<Sprite>(folderPath + spriteName + ".png");
                sprites[spriteName] = result;
            }
            return result;
        }
    }
}
