/*
 * Shows a queue of unlock notices one at a time as an animated banner that persists across scene
 * loads. Notify builds each notice's header, info text and icon from the unlocked ID and type,
 * then enqueues it. For each queued notice, LateUpdate plays Show, holds it for a timed display
 * and plays Hide, until the queue is empty. Only the first instance is kept, and loading a level
 * discards pending notices and snaps the banner to hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Chaos.AnimatorExtensions;

public class UnlockNotifier : MonoBehaviour {

    /// <summary>
    /// Set by the first instance to run Awake; later copies destroy their own GameObject.
    /// </summary>
    private static UnlockNotifier instance = null;

    /// <summary>
    /// Content for one notice, built in advance by Notify and applied by SetNotice.
    /// </summary>
    public class NoticeVars {
        public string noticeID;
        public string headerMsg;
        public string infoMsg;
        public Sprite iconSprite;
        public NoticeType noticeType;

        public NoticeVars(string givenID, string givenHeader, string givenInfo, Sprite givenSprite, NoticeType givenType) {
            noticeID = givenID;
            headerMsg = givenHeader;
            infoMsg = givenInfo;
            iconSprite = givenSprite;
            noticeType = givenType;
        }
    }
    public enum NoticeType {
        Spell,
        Signature,
        Relic,
        Outfit
    }

    private Animator anim;
    private Queue<NoticeVars> noticeQueue;

    private GameObject unlockObj;
    private Image arcanaImage;
    private Image relicImage;
    private Image outfitImage;
    private Image outfitIconImage;
    private Image iconImage;
    private Text headerText;
    private Text infoText;

    public Sprite arcanaSprite;
    public Sprite arcanaSigSprite;

    /// <summary>
    /// Holds a notice on screen after its Show animation completes.
    /// </summary>
    private ChaosQuickStopwatch displayStopwatch = new ChaosQuickStopwatch(1.5f);

    /// <summary>
    /// playAnimation keeps LateUpdate working while notices remain. noticeIsActive marks a notice
    /// between Show and Hide, and displayTimeStarted records whether the display stopwatch has
    /// already been started for that notice.
    /// </summary>
    private bool playAnimation;
    private bool animationComplete;
    private bool noticeIsActive;
    private bool displayTimeStarted;

    public static UnlockNotifier Instance {
        get {
            return instance;
        }
    }

    private void Awake() {
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        anim = GetComponent<Animator>();
        // 20 is only the initial capacity; the queue grows if more notices arrive.
        noticeQueue = new Queue<NoticeVars>(20);

        InitRefs();

        GameController.levelLoadEventHandlers += OnLevelLoaded;
    }

    private void InitRefs() {
        unlockObj = transform.Find("UnlockObject").gameObject;
        arcanaImage = unlockObj.transform.Find("Arcana").GetComponent<Image>();
        relicImage = unlockObj.transform.Find("Relic").GetComponent<Image>();
        outfitImage = unlockObj.transform.Find("Outfit").GetComponent<Image>();
        outfitIconImage = unlockObj.transform.Find("OutfitIcon").GetComponent<Image>();
        // Copies the material so that setting _PaletteIndex in SetNotice recolours only this image
        // and not every other user of the shared material.
        outfitIconImage.material = new Material(outfitIconImage.material);
        iconImage = unlockObj.transform.Find("Icon").GetComponent<Image>();
        headerText = unlockObj.transform.Find("Header").GetComponent<Text>();
        infoText = unlockObj.transform.Find("Info").GetComponent<Text>();

        TextManager.AddUIRef(string.Empty, headerText);
        TextManager.AddUIRef(string.Empty, infoText);
    }

    /// <summary>
    /// For each notice, LateUpdate waits for the previous animation, then dequeues the notice and
    /// plays Show. When Show completes it starts the stopwatch. When the stopwatch has stopped and
    /// the animation is complete, it plays Hide. After Hide completes, it takes the next notice or
    /// sets playAnimation false.
    /// </summary>
    private void LateUpdate() {
        if (!playAnimation) {
            return;
        }

        animationComplete = anim.AnimPlayed(0.75f);

        if (noticeIsActive) {
            if (!displayStopwatch.IsRunning) {
                if (animationComplete) {
                    if (displayTimeStarted) {
                        noticeIsActive = false;
                        anim.Play("Hide", -1, 0.0f);
                    } else {
                        displayStopwatch.IsRunning = true;
                    }
                    // Toggles on each pass, so the first completion starts the timing and the
                    // second one triggers Hide.
                    displayTimeStarted = !displayTimeStarted;
                }
            }
        } else {
            if (animationComplete) {
                if (noticeQueue.Count > 0) {
                    noticeIsActive = true;
                    SetNotice(noticeQueue.Dequeue());
                    anim.Play("Show", -1, 0.0f);
                    SoundManager.PlayAudio("UnlockNotifierOutro");
                } else {
                    playAnimation = false;
                }
            }
        }
    }

    /// <summary>
    /// The intro sound plays only when nothing is queued or animating, so a burst of unlocks plays
    /// it once. Each header is the unlocked thing's name followed by the shared unlock header text.
    /// </summary>
    public void Notify(string givenID, NoticeType givenType) {
        // givenID = The code ID of the spell, item, or outfit being unlocked

        if (noticeQueue.Count == 0 && !playAnimation) {
            SoundManager.PlayAudio("UnlockNotifierIntro");
        }

        if (givenType == NoticeType.Spell || givenType == NoticeType.Signature) {
            noticeQueue.Enqueue(new NoticeVars(givenID, 
                                               TextManager.GetSkillName(givenID) + TextManager.GetUIText("unlockNotifier-unlockHeader"), 
                                               TextManager.GetUIText("unlockNotifier-arcanaInfo"), 
                                               IconManager.GetSkillIcon(givenID),
                                               givenType));
        } else if (givenType == NoticeType.Relic) {
            noticeQueue.Enqueue(new NoticeVars(givenID,
                                               TextManager.GetItemName(givenID) + TextManager.GetUIText("unlockNotifier-unlockHeader"),
                                               TextManager.GetUIText("unlockNotifier-relicInfo"),
                                               IconManager.GetItemIcon(givenID),
                                               NoticeType.Relic));
        } else if (givenType == NoticeType.Outfit) {
            noticeQueue.Enqueue(new NoticeVars(givenID,
                                               TextManager.GetOutfitName(givenID) + TextManager.GetUIText("unlockNotifier-unlockHeader"),
                                               TextManager.GetUIText("unlockNotifier-outfitInfo"),
                                               IconManager.GetItemIcon(givenID),
                                               NoticeType.Outfit));
        }

        // Wakes LateUpdate, which shows this notice once any current animation completes.
        playAnimation = true;
    }

    /// <summary>
    /// Turns on only the frame images for the notice type. Spells and signatures share the arcana
    /// frame with different sprites, and relics use the relic frame. Outfits hide the icon and tint
    /// the outfit icon by that outfit's colour index.
    /// </summary>
    public void SetNotice(NoticeVars givenVars) {
        switch (givenVars.noticeType) {
            case NoticeType.Spell:
                arcanaImage.enabled = true;
                arcanaImage.sprite = arcanaSprite;
                relicImage.enabled = false;
                outfitIconImage.enabled = false;
                outfitImage.enabled = false;
                iconImage.enabled = true;
                iconImage.sprite = givenVars.iconSprite;
                break;
            case NoticeType.Signature:
                arcanaImage.enabled = true;
                arcanaImage.sprite = arcanaSigSprite;
                relicImage.enabled = false;
                outfitIconImage.enabled = false;
                outfitImage.enabled = false;
                iconImage.enabled = true;
                iconImage.sprite = givenVars.iconSprite;
                break;
            case NoticeType.Relic:
                arcanaImage.enabled = false;
                relicImage.enabled = true;
                outfitIconImage.enabled = false;
                outfitImage.enabled = false;
                iconImage.enabled = true;
                iconImage.sprite = givenVars.iconSprite;
                break;
            case NoticeType.Outfit:
                arcanaImage.enabled = false;
                relicImage.enabled = false;
                iconImage.enabled = false;
                outfitIconImage.enabled = true;
                outfitImage.enabled = true;
                // Looks the outfit up by the notice ID, so that ID must be a key in OutfitDict.
                outfitIconImage.material.SetFloat("_PaletteIndex", Outfit.OutfitDict[givenVars.noticeID].outfitColorIndex);
                break;
        }
        headerText.text = givenVars.headerMsg;
        infoText.text = givenVars.infoMsg;
    }
    
    /// <summary>
    /// Drops pending notices and plays Hide at its final normalized time, so the banner is hidden
    /// at once; animationComplete is set to true to match.
    /// </summary>
    private void OnLevelLoaded(string next, string prev) {
        noticeQueue.Clear();
        noticeIsActive = false;
        playAnimation = false;
        animationComplete = true;
        anim.Play("Hide", -1, 1.0f);
    }
}
