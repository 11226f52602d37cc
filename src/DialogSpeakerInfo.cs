/*
 * Describes a dialog speaker: display name, sprite IDs, color hex strings and palette index. It
 * turns these into Unity colors and sprites on demand. Each color getter returns the explicit
 * color given to the constructor. Otherwise it parses the stored hex, or a class default when that
 * hex is empty, through GetColorVal, and keeps the result. Sprite getters look up their IDs in
 * DialogManager.portraitSprites.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DialogSpeakerInfo
{
    public string speakerID = "UndefinedSpeakerID";
    public string displayName = string.Empty;
    public string portraitSpriteID = string.Empty;
    public string borderSpriteID = string.Empty;
    public string nameColorHex = string.Empty;
    public string fillColorHex = string.Empty;
    public string messageBoxColorHex = string.Empty;
    public int paletteIndex = 0;
    /// <summary>
    /// These are private caches that Unity does not serialize without SerializeField. After
    /// deserialization they start at their defaults, and the getters fill them.
    /// </summary>
    private Color _nameColor;
    private Sprite _portraitSprite;
    private Color _fillColor;
    private Sprite _borderSprite;
    private Color _messageBoxColor;

    /// <summary>
    /// These are used only when the matching hex field is null or empty.
    /// </summary>
    private static string defaultNameColorHex = "#FFFFFF", defaultFillColorHex = "#606060", defaultMsgColorHex = "#777777";

    public DialogSpeakerInfo(string speakerID, string displayName = "", string nameColorHex = "", Color? nameColor = null, 
                            string portraitSpriteID = "", string fillColorHex = "", Color? fillColor = null,
                            string borderSpriteID = "", string messageBoxColorHex = "", Color? messageBoxColor = null,
                            int paletteIndex = 0)
    {
        this.speakerID = speakerID;
        this.displayName = displayName;
        this.nameColorHex = nameColorHex;
        this.portraitSpriteID = portraitSpriteID;
        this.fillColorHex = fillColorHex;
        this.borderSpriteID = borderSpriteID;
        this.messageBoxColorHex = messageBoxColorHex;
        this.paletteIndex = paletteIndex;

        // An explicit color wins over the hex string, which is still stored. For example,
        // nameColorHex "#FF0000" with nameColor set to blue makes nameColor return blue.
        if(nameColor != null)
            this._nameColor = (Color) nameColor;
        if(fillColor != null)
            this._fillColor = (Color) fillColor;
        if(messageBoxColor != null)
            this._messageBoxColor = (Color) messageBoxColor;
    }

    public Color nameColor
    {
        get {
            // default(Color) is all zeros, so an explicit fully transparent black counts as unset
            // and is replaced by the parsed hex value.
            if(this._nameColor == default(Color))
                this._nameColor = GetColorVal(nameColorHex, defaultNameColorHex);
            return this._nameColor;
        }
    }

    public Sprite portraitSprite
    {
        get
        {
            // A failed lookup leaves the cache null. Unlike DialogMessage's speakers, the search
            // therefore repeats on every read until the key appears.
            if (this._portraitSprite == null && this.portraitSpriteID != null && this.portraitSpriteID != string.Empty)
                this._portraitSprite = DialogManager.portraitSprites.ContainsKey(portraitSpriteID) ? DialogManager.portraitSprites[portraitSpriteID] : null;
            return _portraitSprite;
        }
    }
    public Color fillColor
    {
        get {
            if(this._fillColor == default(Color))
                this._fillColor = GetColorVal(fillColorHex, defaultFillColorHex);
            return this._fillColor;
        }
    }
    public Sprite borderSprite
    {
        get
        {
            // Border sprites come from the same portraitSprites collection as portraits.
            if (this._borderSprite == null && this.borderSpriteID != null && this.borderSpriteID != string.Empty)
                this._borderSprite = DialogManager.portraitSprites.ContainsKey(borderSpriteID) ? DialogManager.portraitSprites[borderSpriteID] : null;
            return _borderSprite;
        }
    }
    public Color messageBoxColor
    {
        get {
            if(this._messageBoxColor == default(Color))
                this._messageBoxColor = GetColorVal(messageBoxColorHex, defaultMsgColorHex);
            return this._messageBoxColor;
        }
    }

    private Color GetColorVal(string hexVal, string defaultHexVal)
    {
        return (Color)Globals.TryParseColor(hexVal != null && hexVal != string.Empty ? hexVal : defaultHexVal);
    }

    public override string ToString()
    {
        // Reading the color properties here fills their caches as a side effect.
        return   "speakerID: " + speakerID + "\n"
               + "displayName: " + displayName + "\n"
               + "nameColorHex: " + nameColorHex + "\n"
               + "nameColor: " + nameColor + "\n"
               + "portraitSpriteID: " + portraitSpriteID + "\n"
               + "fillColorHex: " + fillColorHex + "\n"
               + "fillColor: " + fillColor + "\n"
               + "borderSpriteID: " + borderSpriteID + "\n"
               + "messageBoxColorHex: " + messageBoxColorHex + "\n"
               + "messageBoxColor: " + messageBoxColor + "\n"
               + "paletteIndex: " + paletteIndex + "\n";
    }
}
