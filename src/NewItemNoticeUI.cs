/*
 * Shows a queue of pop-up notices for items and skills gained or lost, floating above a followed
 * transform. Display adds a notice to a first-in-first-out queue and skips any name already
 * waiting. LateUpdate takes the next notice once the animator's AnimPlayed check passes at 0.8.
 * ShowDisplay then fills the name, icon, key and background images and restarts the matching
 * animator state. The canvas stays on while notices run and is turned off once AnimPlayed passes
 * at 1 with nothing left queued. Awake must run before Display, because it creates the queue and
 * finds the child images.
 */
using Chaos.AnimatorExtensions;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewItemNoticeUI : MonoBehaviour {

    /// <summary>
    /// Pending notices in arrival order; 20 is only the starting capacity, not a limit.
    /// </summary>
    private Queue<NoticeObject> noticeQueue;
    private Animator anim;

    public Canvas canvas;
    private Image itemBGImage;
    private Image skillBGImage;
    private Image iconImage;
    private Image useKeyImage;
    private Text nameText;

    /// <summary>
    /// Height added to parentTrans's y each frame so the notice sits above it; set to 2.75 in
    /// Awake.
    /// </summary>
    private float yOffset;
    public Transform parentTrans;

    public class NoticeObject {
        public string objName;
        public Sprite iconSprite;
        public Sprite useKeySprite;
        public bool isSkill;
        public bool isSignature;
        public bool isEmpowered;
        public bool acquired;

        /// <summary>
        /// Note the argument order: acquired comes before empowered here, while Display takes them
        /// the other way round.
        /// </summary>
        public NoticeObject(string newObjName, Sprite newIconSprite, Sprite newUseKeySprite, bool skill = false, bool sig = false, bool newAquired = true, bool empowered = false) {
            objName = newObjName;
            iconSprite = newIconSprite;
            useKeySprite = newUseKeySprite;
            isSkill = skill;
            isSignature = sig;
            acquired = newAquired;
            isEmpowered = empowered;
        }
    }

    public Sprite arcanaFrontSprite;
    public Sprite arcanaFrontSigSprite;
    public Sprite arcanaFrontEmpoweredSprite;

    private static GameObject prefab;
    public static GameObject Prefab {
        get {
            // Loaded from the bundle on first use and shared through the static field by every
            // instance; if the load gives null, the next access tries again, since ??
            // re-evaluates.
            return prefab = prefab ?? ChaosBundle.Get("Assets/Prefabs/UI/NewItemNoticeUI.prefab");
        }
    }

    private void Awake() {
        this.yOffset = 2.75f;
        this.noticeQueue = new Queue<NoticeObject>(20);
        this.anim = this.GetComponent<Animator>();
        // Each child path must exist and carry the named component, or Find returns null and
        // GetComponent throws during Awake.
        this.itemBGImage = this.transform.Find("ItemIconBG").GetComponent<Image>();
        this.skillBGImage = this.transform.Find("SkillIconBG").GetComponent<Image>();
        this.iconImage = this.transform.Find("Icon").GetComponent<Image>();
        this.useKeyImage = this.transform.Find("UseKey").GetComponent<Image>();
        this.nameText = this.transform.Find("NameContainer/Name").GetComponent<Text>();
        TextManager.SetUITextByScale(this.nameText);
    }

    public void Display(string displayName, Sprite iconSprite = null, Sprite useKeySprite = null, bool isSkill = false, bool isSignature = false, bool isEmpowered = false, bool acquired = true) {
        // Duplicates are judged by name alone, and only against notices still waiting: the notice
        // on screen has already left the queue, so its name can be queued again, while a lost
        // notice is dropped if an acquired one of the same name waits.
        if (this.noticeQueue.Any(x => x.objName == displayName)) { //Don't add duplicates
            return;
        }
        // Passes acquired before isEmpowered to match the constructor's order.
        this.noticeQueue.Enqueue(new NoticeObject(displayName, iconSprite, useKeySprite, isSkill, isSignature, acquired, isEmpowered));
    }

    bool animPlaying = false;

    private void ShowDisplay(NoticeObject givenObj) {
        this.canvas.enabled = true;
        this.nameText.text = givenObj.objName;
        // Icon and use-key images are hidden when their sprite is null, so a notice can show only
        // the name and background.
        this.iconImage.gameObject.SetActive(givenObj.iconSprite != null);
        this.iconImage.sprite = givenObj.iconSprite;
        this.useKeyImage.gameObject.SetActive(givenObj.useKeySprite != null);
        this.useKeyImage.sprite = givenObj.useKeySprite;

        if (givenObj.isSkill) {
            this.skillBGImage.enabled = true;
            this.itemBGImage.enabled = false;
            // Signature is checked first, so a skill flagged both signature and empowered gets the
            // signature background.
            if (givenObj.isSignature) {
                this.skillBGImage.sprite = this.arcanaFrontSigSprite;
            }
            else if (givenObj.isEmpowered) {
                this.skillBGImage.sprite = this.arcanaFrontEmpoweredSprite;
            }
            else {
                this.skillBGImage.sprite = this.arcanaFrontSprite;
            }

            if (givenObj.acquired) {
                // Layer -1 with normalized time 0 restarts the state from its beginning even if it
                // is already playing; each state name must match an animator state exactly.
                anim.Play("SkillAcquired", -1, 0f);
            }
            else {
                anim.Play("SkillLost", -1, 0f);
                SoundManager.PlayAudio("LostArcana");
            }
        }
        else {
            this.skillBGImage.enabled = false;
            this.itemBGImage.enabled = true;

            if (givenObj.acquired) {
                anim.Play("ItemAquired", -1, 0f);
            }
            else {
                anim.Play("ItemLost", -1, 0f);
                SoundManager.PlayAudio("LostRelic");
            }
        }

        this.animPlaying = true;
    }

    /// <summary>
    /// Runs after the Update calls, so the position follows parentTrans after it has moved this
    /// frame.
    /// </summary>
    private void LateUpdate() {
        if (this.parentTrans != null) { 
            transform.position = new Vector3(this.parentTrans.position.x, parentTrans.position.y + this.yOffset, parentTrans.position.z);
        }

        if (anim.AnimPlayed(0.8f) && this.noticeQueue.Count > 0) {
            ShowDisplay(this.noticeQueue.Dequeue());
            // Returning here stops the hide check below from running in the same frame that a new
            // notice starts.
            return;
        }

        if (this.animPlaying && anim.AnimPlayed(0.4f)) {
            this.animPlaying = false;
        }

        // The canvas is hidden only when nothing is queued, so a run of notices keeps it on until
        // the last one has played.
        if (this.canvas.enabled && anim.AnimPlayed(1f) && this.noticeQueue.Count == 0) {
            this.canvas.enabled = false;
        }
    }
}
