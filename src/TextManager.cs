using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

//This manages all text in the game, including handling Ui text and provideing language-specific information for skills and items.
public static class TextManager
{
    //TEXT LOOK_UP STRUCTs
    [System.Serializable] private struct SkillInfo { public string skillID, displayName, description, empowered; }
    /// <summary>
    /// JsonUtility fills these structs by matching field names to JSON keys, so renaming a field
    /// leaves that value unset after loading.
    /// </summary>
    [System.Serializable] private struct ItemInfo { public string itemID, displayName, description; }
    [System.Serializable] private struct UITextInfo { public string uiTextID, displayText; }
    [System.Serializable] private struct SkillInfoContainer { public SkillInfo[] skillInfos; }
    [System.Serializable] private struct UITextContainer { public UITextInfo[] uiTexts; }
    [System.Serializable] private struct ItemInfoContainer { public ItemInfo[] itemInfos; }


    //PATHS
    //resource paths for where by language data is stored -- asset path refers to eventual loading path, info paths are adjusted to include language extension
    private static string uiAssetPath = "Assets/Data/UI/UITexts"; private static string skillAssetPath = "Assets/Data/UI/SkillsInfo"; private static string itemAssetPath = "Assets/Data/UI/ItemsInfo";
    /// <summary>
    /// These base paths have no language suffix; SetLanguage appends the suffix from
    /// Globals.langSubStrDict to each of them.
    /// </summary>
    private static string outfitAssetPath = "Assets/Data/UI/OutfitsInfo";
    //json paths
    //English -- json paths we're starting with.. intting them on first access (LoadText)
    public static ChaosLang currentLanguage = ChaosLang.English;
    /// <summary>
    /// These English paths are used only until SetLanguage runs; if it never runs, LoadText reads
    /// the English files.
    /// </summary>
    private static string uiInfoPath = "Assets/Data/UI/UITexts_eng.json";
    private static string skillsInfoPath = "Assets/Data/UI/SkillsInfo_eng.json";
    private static string itemsInfoPath = "Assets/Data/UI/ItemsInfo_eng.json";
    private static string outfitInfoPath = "Assets/Data/UI/OutfitsInfo_eng.json";

    /// <summary>
    /// This is scratch storage that every SetUITextFromDict call overwrites, so it is only
    /// meaningful inside that call.
    /// </summary>
    private static ChaosLang tempLang; //TEMP USE

    //LISTS
    private static List<UITextRef> _dialogUITextRefs; //This will allow for scaling on certain ui texts that refer to dialog -- uses references (not initial strings) in order to keep other functionality for those texts
    /// <summary>
    /// Membership in these lists picks the special multiplier in SetUITextFromDict. Contains
    /// compares references, so add the same UITextRef object the dictionary holds, for example one
    /// returned by GetUITextRef.
    /// </summary>
    public static List<UITextRef> DialogUITextRefs { get { if (_dialogUITextRefs == null) { _dialogUITextRefs = new List<UITextRef>(); } return _dialogUITextRefs; } }

    private static List<UITextRef> _spellBookUITextRefs;
    public static List<UITextRef> SpellBookUITextRefs { get { if (_spellBookUITextRefs == null) { _spellBookUITextRefs = new List<UITextRef>(); } return _spellBookUITextRefs; } }

    private static List<UITextRef> _relicChestUITextRefs;
    public static List<UITextRef> RelicChestUITextRefs { get { if (_relicChestUITextRefs == null) { _relicChestUITextRefs = new List<UITextRef>(); } return _relicChestUITextRefs; } }

    //----these next two lists compile texts that need special sizing, but are otherwise largely the same as the otherwise rest of the UI elements -- the lists either serve a special pool of object, or additional information (e.g. playerMenu compiles all player menu elements even if it's one giant list)

    private static List<UITextRef> _optionsUITextRefs; //options menu texts
    public static List<UITextRef> optionsUITextRefs { get { if (_optionsUITextRefs == null) { _optionsUITextRefs = new List<UITextRef>(); } return _optionsUITextRefs; } }

    private static List<UITextRef> _trophyTextRefs;
    public static List<UITextRef> trophyTextRefs { get { if (_trophyTextRefs == null) { _trophyTextRefs = new List<UITextRef>(); } return _trophyTextRefs; } }

    //----only one option for inventory (as for now, the terms for items, crates, magics, and skills share the same sizing)

    //--none for settings (all use normal, same with remote)
    //--none for passives (keybindings share the same sizing and passive sheet loads)

    //---------------------
    //FONT SCALING
    //take font 'multiplier' times the size if it's the current language
    public static int GetAdjustedFontSize(int givenValue) { return (int)(givenValue * fontDict[currentLanguage].multiplier); }
    //--as a single dict, these provide a way to access variables of the current font, such as multipliers for size that are more convenient elsewhere (these all rely on the current language, though, and not on other languages, so they could be outright wrong if the language just changed)
    public static float CurrentFontSizeMultiplier { get { return fontDict[currentLanguage].multiplier; } }
    public static float CurrentFontLineSpacing { get { return fontDict[currentLanguage].lineSpacingMultiplier; } }


    //INIT
    public static void SetLanguage(ChaosLang givenLang)
    {
        //Skip if language info isn't configured
        if (!Globals.langSubStrDict.ContainsKey(givenLang)) { return; }

        //Do path manager / changes -- both to update the path to get the text asset (eventually) and for this system to have a constant point of reference for the current language
        var subStringVal = Globals.langSubStrDict[givenLang];
        // currentLanguage must be set before LoadText, because the skill and item loaders check it
        // for Developer colouring.
        currentLanguage = givenLang;
        // The suffix is appended directly to an extensionless path. To match the _eng.json
        // defaults it must carry both the language tag and the extension.
        uiInfoPath = uiAssetPath + subStringVal;
        skillsInfoPath = skillAssetPath + subStringVal;
        itemsInfoPath = itemAssetPath + subStringVal;
        outfitInfoPath = outfitAssetPath + subStringVal;

        //Reload all texts
        LoadText(true);
        //Announce to all ui-text-refs
        SetAllUITexts();
        //Do some extra line spacing changes if the the font is especially baffling
        SetAnnounceLineSpacing(givenLang);
        //background stat overhead sizing fix
        OverheadNumber.globalScaleMultiplier = fontDict[givenLang].overheadMultiplier;
    }

    //--> this is a wierd one bc it's ui chunk is supposed to group similar sized elements together, therefore unable to account for only 'two' languages having different sized line spacing
    public static void SetAnnounceLineSpacing(ChaosLang givenLang)
    {
        // This is a global static, so it has to be reset on every switch. Every language other
        // than Korean gets 20.
        if(givenLang == ChaosLang.Korean) { StageTitleUI.largeFontLineOffset = 24; }
        else { StageTitleUI.largeFontLineOffset = 20; }
    }

    //this is the main way to access language data -- you can force it for updates, but otherwise it won't do funky things to keep info updated (or not update info already has / hasn't changed, dependent on changed process). safe to call without performance worries.
    public static void LoadText(bool forceOverride = false)
    {
        // The getters below index the dictionaries without null checks, so LoadText must run
        // before any of them. Passing true rebuilds all four dictionaries from the current paths.
        if (jsonInfoLoaded && !forceOverride) { return; }
        LoadUIJSON(); LoadSkillJSON(); LoadItemJSON(); LoadOutfitJSON();
        jsonInfoLoaded = true;
    }

    //--> this is the ENTIRE info of the language dict put into dicts/lists, with bizarre details on font sizes and ref stuffs
    //--> "Fonts" dict
    private static Dictionary<ChaosLang, FontOptions> fontDict = new Dictionary<ChaosLang, FontOptions>()
    {
        //Type, Mult (for 'normal' font size), LineSpacing, Overhead, Dialog, SpellBook, RelicChest, Options, Trophy
        { ChaosLang.English, new FontOptions (ChaosBundle.Get<Font>("Assets/Fonts/MunroSmall.ttf"), 1f) },
        { ChaosLang.Japanese, new FontOptions (ChaosBundle.Get<Font>("Assets/Fonts/NotoSansJP-Medium.otf"), .75f, .9f, 0.65f, .73f, 0.85f, .8f, 0.86f, 0.9f) },
        { ChaosLang.Chinese, new FontOptions (ChaosBundle.Get<Font>("Assets/Fonts/NotoSansCJKsc-Medium.otf"), .75f, .9f, 0.65f, .73f, 0.85f, .8f, 0.86f) },
        { ChaosLang.Spanish, new FontOptions (ChaosBundle.Get<Font>("Assets/Fonts/slkscr.ttf"), .7f, 1.1f, .8f, .65f, 0, 0, .75f) },
        { ChaosLang.Korean, new FontOptions (ChaosBundle.Get<Font>("Assets/Fonts/NotoSansCJKkr-Medium.otf"), .75f, 1.0f, .65f, .73f, 0.85f, .8f, .8f) },
        { ChaosLang.French, new FontOptions (ChaosBundle.Get<Font>("Assets/Fonts/slkscr.ttf"), .7f, 1.1f, .8f, .65f, .7f, .8f, .65f) },
        { ChaosLang.German, new FontOptions (ChaosBundle.Get<Font>("Assets/Fonts/slkscr.ttf"), .7f, 1.1f, .8f, .55f, .7f, .8f, .65f) },
        { ChaosLang.Russian, new FontOptions (ChaosBundle.Get<Font>("Assets/Fonts/NotoSans-Medium.ttf"), .75f, .94f, .65f, .66f, .86f, .86f, .76f, .7f) },
        { ChaosLang.Developer, new FontOptions (ChaosBundle.Get<Font>("Assets/Fonts/MunroSmall.ttf"), 1f) }
    };
    //SIZE INFO FOR
    private class FontOptions
    {
        /// <summary>
        /// Every language reachable through SetLanguage needs an entry in fontDict, since lookups
        /// index it directly. A special multiplier of 0 means unset, and those texts fall back to
        /// the normal multiplier. For example, Spanish spell book texts use .7 because their spell
        /// book value is 0.
        /// </summary>
        public FontOptions(Font givenFont, float givenMultiplier = 1f, float givenLineSpacingMultiplier = 1f, float givenOverheadMultiplier = 1f, float givenDialogMultiplier = 0f, float givenSpellBookMultiplier = 0f, float givenRelicChestMultiplier = 0f, float givenOptionsMultiplier = 0f, float givenTrophyMultiplier = 0f){
            // Point filtering with no anisotropy keeps pixel glyphs sharp. The setting is written
            // to the font's shared texture, so it affects every user of that font.
            font = givenFont; font.material.mainTexture.filterMode = FilterMode.Point; font.material.mainTexture.anisoLevel = 0; //set font settings
            multiplier = givenMultiplier; lineSpacingMultiplier = givenLineSpacingMultiplier; overheadMultiplier = givenOverheadMultiplier; //sizing
            dialogMultiplier = givenDialogMultiplier; spellBookMultiplier = givenSpellBookMultiplier; relicChestMultiplier = givenRelicChestMultiplier; //special sizing
            optionsMultiplier = givenOptionsMultiplier; trophyMultiplier = givenTrophyMultiplier;
        }

        public Font font;
        public float multiplier, lineSpacingMultiplier, overheadMultiplier;
        public float dialogMultiplier, spellBookMultiplier, relicChestMultiplier, optionsMultiplier, trophyMultiplier;
    }

    //--> PROCESSED JSONS

    //UI
    //the data is jumbled up from the json, so this dict of the json texts A) has texts and other stored and B) has the ability to change on the fly, so it can be used for language changes
    private static bool jsonInfoLoaded = false;
    /// <summary>
    /// This is appended to the missing ID, so an unknown "abc" is shown as "abc: ID Not Found".
    /// </summary>
    private static string notFoundStr = ": ID Not Found";

    /// <summary>
    /// There is one entry per Text component, and entries are never removed.
    /// </summary>
    private static Dictionary<UnityEngine.UI.Text, UITextRef> uiTextRefDict = new Dictionary<UnityEngine.UI.Text, UITextRef>(); //This provides a way to get only the array information we want based on a link to our text object.
    public class UITextRef
    {
        public Text text;
        public string key;
        /// <summary>
        /// These are the size and spacing captured when the Text was first registered. Scaling
        /// always starts from them, so repeated language switches do not compound.
        /// </summary>
        public int fontSize;
        public float lineSpacing;
        public bool useSizing;

        public UITextRef(Text givenText, string givenKey, int givenSize, float givenLineSpacing, bool givenUseSizing) { text = givenText; key = givenKey; fontSize = givenSize; lineSpacing = givenLineSpacing; useSizing = givenUseSizing; }
    }
    private static Dictionary<string, string> uiTextDict; //This won't really get modified, but we'll simply access the values in this dictionary based on keys stored in the uiTextRefDict

    //Skills + Items
    private static Dictionary<string, SkillInfo> skillInfoDict;
    private static Dictionary<string, ItemInfo> itemInfoDict;

    private static Dictionary<string, string> outfitInfoDict;

    //load in data -- this should ONLY be ran once per scene per game run (or as outlined otherwise by LoadText for other stuffs)
    private static void LoadUIJSON()
    {
        // A fresh dictionary is built so keys from the previous language do not linger. When an ID
        // appears twice, the later entry wins.
        uiTextDict = new Dictionary<string, string>();
        //retrieve data container with info
        UITextContainer textsLUT = JsonUtility.FromJson<UITextContainer>(ChaosBundle.Get<TextAsset>(uiInfoPath).text);
        //read out the data from json
        for(int i = 0; i < textsLUT.uiTexts.Length; i++) { UITextInfo currText = textsLUT.uiTexts[i]; uiTextDict[currText.uiTextID] = currText.displayText; }
    }

    private static void LoadSkillJSON()
    {
        skillInfoDict = new Dictionary<string, SkillInfo>();
        //retrieve data container with info
        SkillInfoContainer skillsLUT = JsonUtility.FromJson<SkillInfoContainer>(ChaosBundle.Get<TextAsset>(skillsInfoPath).text);
        //read out the data from json
        if (currentLanguage == ChaosLang.Developer)
        {
            var skillInfoCount = skillsLUT.skillInfos.Length;
            // SkillInfo is a struct, so the copy is recoloured and that copy is stored; the parsed
            // array itself is left unchanged.
            for (int i = 0; i < skillInfoCount; i++) { SkillInfo currSkillInfo = skillsLUT.skillInfos[i]; currSkillInfo.description = GetDevNameColorString(currSkillInfo.description); skillInfoDict[currSkillInfo.skillID] = currSkillInfo; }
        }
        else
        {
            var skillInfoCount = skillsLUT.skillInfos.Length;
            for (int i = 0; i < skillInfoCount; i++) { SkillInfo currSkillInfo = skillsLUT.skillInfos[i]; skillInfoDict[currSkillInfo.skillID] = currSkillInfo; }
        }
    }

    //get dict data -- fairly frequently&directly accessed
    private static void LoadItemJSON()
    {
        itemInfoDict = new Dictionary<string, ItemInfo>();
        //retrieve data container with info
        ItemInfoContainer itemsLUT = JsonUtility.FromJson<ItemInfoContainer>(ChaosBundle.Get<TextAsset>(itemsInfoPath).text);
        //read out the data from json
        if(currentLanguage == ChaosLang.Developer)
        {
            var itemInfoCount = itemsLUT.itemInfos.Length;
            // ItemInfo is a struct too, so the recoloured copy is what goes into the dictionary.
            for (int i = 0; i < itemInfoCount; i++) { ItemInfo currItemInfo = itemsLUT.itemInfos[i]; currItemInfo.description = GetDevNameColorString(currItemInfo.description); itemInfoDict[currItemInfo.itemID] = currItemInfo; }
        }
        else
        {
            var itemInfoCount = itemsLUT.itemInfos.Length;
            for (int i = 0; i < itemInfoCount; i++) { ItemInfo currItemInfo = itemsLUT.itemInfos[i]; itemInfoDict[currItemInfo.itemID] = currItemInfo; }
        }
    }
    private static void LoadOutfitJSON()
    {
        // The outfit file reuses the UI text layout, so its JSON must use the uiTexts, uiTextID
        // and displayText keys.
        outfitInfoDict = new Dictionary<string, string>();
        UITextContainer textsLUT = JsonUtility.FromJson<UITextContainer>(ChaosBundle.Get<TextAsset>(outfitInfoPath).text);
        for (int i = 0; i < textsLUT.uiTexts.Length; i++) { UITextInfo currText = textsLUT.uiTexts[i]; outfitInfoDict[currText.uiTextID] = currText.displayText; }
    }

    //Since dev strings can't have direct colors and we don't really have a way to bring that into the json, we can just do some parsing here to add in the color (otherwise we won't be able to just copy the spreadsheet into the game)
    private static string drabenoStr = "Drabeno:"; private static string drabenoRepStr = "<color=#FF0000>Drabeno:</color>";
    private static string belvetixStr = "Belvetix:"; private static string belvetixRepStr = "<color=#00FFFF>Belvetix:</color>";
    /// <summary>
    /// Only strings that start with one of the two names are changed, and then every occurrence of
    /// both names is wrapped. For example, "Belvetix: hi Drabeno: yo" gets both names coloured. A
    /// name that appears only mid-text stays plain.
    /// </summary>
    private static string GetDevNameColorString(string givenStr)
    {
        //return null strings as they are
        if (givenStr == null) { return givenStr; }
        //check both options
        if (givenStr.StartsWith(drabenoStr)) { return givenStr.Replace(drabenoStr, drabenoRepStr).Replace(belvetixStr, belvetixRepStr); }
        if (givenStr.StartsWith(belvetixStr)) { return givenStr.Replace(belvetixStr, belvetixRepStr).Replace(drabenoStr, drabenoRepStr); }
        //else return normally
        return givenStr;
    }

    //--> UI REFS
    public static void SetAllUITexts()
    {
        if (uiTextRefDict == null) { return; }

        // Texts destroyed along with their scene remain as keys. Unity's null check on the text
        // field makes SetUITextFromDict skip them.
        foreach (UITextRef uiTextRef in uiTextRefDict.Values) { SetUITextFromDict(uiTextRef); }
    }

    //stores/resets ui refs based on keys and texts
    public static void AddUIRef(string givenKey, Text givenRef, bool useSizing = true)
    {
        if(givenRef == null) { Debug.Log("Text ref missing! KEY: " + givenKey); return; }
        // On re-registration only the key changes; the size, spacing and useSizing captured the
        // first time are kept.
        if (!uiTextRefDict.ContainsKey(givenRef)) { uiTextRefDict[givenRef] = new UITextRef(givenRef, givenKey, givenRef.fontSize, givenRef.lineSpacing, useSizing); }
        else { uiTextRefDict[givenRef].key = givenKey; }
        SetUITextFromDict(uiTextRefDict[givenRef]); //always set the text to maintain THAT the right text is being shown right away~
    }

    //The public version of this -- if we're loading in a text that doesn't need to set up it's key, this is what you can call to try to get calibrate with the system
    public static void SetUITextFromDict(Text givenRef, ChaosLang? givenLang = null)
    {
        // Texts that were never registered through AddUIRef are ignored without any message.
        if (givenRef == null || !uiTextRefDict.ContainsKey(givenRef)) { return; }
        SetUITextFromDict(uiTextRefDict[givenRef], givenLang);
    }

    //Set text based on keys from a given ref (the private version just passes in the ref (uses internal call to dict), and skips to this version)
    private static void SetUITextFromDict(UITextRef givenUITextRef, ChaosLang? givenLang = null)
    {
        if(uiTextDict == null || givenUITextRef == null || givenUITextRef.text == null) { return; }
        // The label is cleared first so that a missing key shows blank rather than the previous
        // language's string.
        givenUITextRef.text.text = string.Empty;

        //Gives us option to pass in a specific font (useful if it's not the current language) -- DEFAULTS TO CURRENT LANGUAGE
        tempLang = givenLang == null ? currentLanguage : givenLang.Value;

        //set font no matter what
        givenUITextRef.text.font = fontDict[tempLang].font;

        // With useSizing false, the font is still swapped but size and line spacing keep whatever
        // the Text currently has.
        if (givenUITextRef.useSizing)
        {
            //special case for dialog options
            if(fontDict[tempLang].dialogMultiplier > 0 && DialogUITextRefs.Contains(givenUITextRef)) { givenUITextRef.text.fontSize = (int)(givenUITextRef.fontSize * fontDict[tempLang].dialogMultiplier); }
            else if (fontDict[tempLang].spellBookMultiplier > 0 && SpellBookUITextRefs.Contains(givenUITextRef)) { givenUITextRef.text.fontSize = (int)(givenUITextRef.fontSize * fontDict[tempLang].spellBookMultiplier); }
            else if (fontDict[tempLang].relicChestMultiplier > 0 && RelicChestUITextRefs.Contains(givenUITextRef)) { givenUITextRef.text.fontSize = (int)(givenUITextRef.fontSize * fontDict[tempLang].relicChestMultiplier); }
            //scale selectively for certain types of elements
            else if (fontDict[tempLang].optionsMultiplier > 0 && optionsUITextRefs.Contains(givenUITextRef)) { givenUITextRef.text.fontSize = (int)(givenUITextRef.fontSize * fontDict[tempLang].optionsMultiplier); }
            else if (fontDict[tempLang].trophyMultiplier > 0 && trophyTextRefs.Contains(givenUITextRef)) { givenUITextRef.text.fontSize = (int)(givenUITextRef.fontSize * fontDict[tempLang].trophyMultiplier); }
            //inventory currently uses standard changes
            //standard - copies scaling from UI object in the 'chest_pickups' canvas
            else { givenUITextRef.text.fontSize = (int)(givenUITextRef.fontSize * fontDict[tempLang].multiplier); }
            // Line spacing scales from the captured original. For example, 1 with Japanese .9
            // gives .9.
            givenUITextRef.text.lineSpacing = givenUITextRef.lineSpacing * fontDict[tempLang].lineSpacingMultiplier;
        }
        // A missing key leaves the label empty, because it was cleared above.
        if (uiTextDict.ContainsKey(givenUITextRef.key)) { givenUITextRef.text.text = uiTextDict[givenUITextRef.key]; }
    }
    //UI ref, but not as ui ref -- just sets the font and sizes
    public static void SetUITextByScale(Text givenText)
    {
        // Registered texts are skipped. For the rest, each call multiplies the current localScale
        // again, so calling twice at .75 gives .5625.
        if (givenText == null || uiTextRefDict.ContainsKey(givenText)) { return; }
        givenText.text = string.Empty;
        //set font no matter what
        givenText.font = fontDict[currentLanguage].font;

        givenText.transform.localScale *= CurrentFontSizeMultiplier;
    }

    //allow other scripts to get the info about this text ref
    public static UITextRef GetUITextRef(Text textRef)
    {
        // This returns null for texts that were never registered.
        if (uiTextRefDict.ContainsKey(textRef)) { return uiTextRefDict[textRef]; }
        return null;
    }

    //--         TOP-LEVEL FUNCTIONS

    //--FOR PROGRAMMERS
    //constants here for 'not found' REMOVES POINTLESS EVALUATION EVERY TIME A STRING ISN'T FOUND INSIDE THE GIVEN CASES BELOW
    //Every time you add a new bit of information that's language specific, you must add a get function in this list, plus load in information, plus change path?+ if you need a new json type
    public static string GetUIText(string givenID){return uiTextDict.ContainsKey(givenID) ? uiTextDict[givenID] : givenID + notFoundStr; }
    
    //--SKILLS
    public static string GetSkillName(string givenID){return skillInfoDict.ContainsKey(givenID) ? skillInfoDict[givenID].displayName : givenID + notFoundStr; }
    /// <summary>
    /// isChaos suppresses the empowered suffix, and so does an empty or missing empowered field.
    /// </summary>
    public static string GetSkillDescription(string givenID, bool empowered = false, bool isChaos = false){return skillInfoDict.ContainsKey(givenID) ? skillInfoDict[givenID].description + GetEmpoweredDescription(givenID, empowered, isChaos) : givenID + notFoundStr; }
    private static string empDesc; private static string GetEmpoweredDescription(string givenID, bool empowered = false, bool isChaos = false)
    {
        //skip all processes if not an outcome that would contain an empowered description
        empDesc = skillInfoDict[givenID].empowered;
        // When empowered, only the label is cyan and the text follows uncoloured; otherwise the
        // label and the text are both grey.
        if (isChaos || empDesc == null || empDesc == string.Empty) { return string.Empty; }
        //get cases for empowered info
        return empowered ? "\n<color=#00ffff>" + GetUIText("playerMenu-empowered") + "</color>" + empDesc : "\n<color=#606060>" + GetUIText("playerMenu-empowered") + empDesc + "</color>";
    }

    //--ITEMS
    //NOTE: This has filter options since the info is dynamic depending on the items state, that way, otherwhise unformattable
    public static string GetItemName(string givenID) { return itemInfoDict.ContainsKey(givenID) ? itemInfoDict[givenID].displayName : givenID + notFoundStr; }
    /// <summary>
    /// -1 means no player, and then only the plain description is returned. Group items replace the
    /// description with the "contains" text plus the extra info.
    /// </summary>
    public static string GetItemDescription(string givenID, int givenPlayerID = -1)
    {
        if(!itemInfoDict.ContainsKey(givenID)) { return givenID + notFoundStr; }

        //Don't use extra info builder for developer, or non-player instances.. otherwise, compile dynamic info
        return givenPlayerID == -1 || currentLanguage == ChaosLang.Developer ? itemInfoDict[givenID].description : GroupItemManager.groupsDict.ContainsKey(givenID) ? GetUIText("groupItem-contains") + Inventory.GetExtraInfo(givenPlayerID, givenID) : itemInfoDict[givenID].description + Inventory.GetExtraInfo(givenPlayerID, givenID);
    }

    //--Outfit
    public static string GetOutfitName(string givenID) { return outfitInfoDict.ContainsKey(givenID) ? outfitInfoDict[givenID] : givenID + notFoundStr; }
}
