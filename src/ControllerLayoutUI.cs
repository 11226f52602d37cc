/*
 * Shows a persistent overlay that draws one controller diagram and labels its buttons by
 * registering each label's Text with TextManager under action keys. Awake keeps one instance, then
 * InitRefs locates the overlay and the PS4, Xbox and Switch child hierarchies and configures each
 * pad. Each pad's sprite and key-to-label mapping depend on controllerLayoutType, and the Switch
 * pad also depends on GameController.coopOn. Those values are read only while the Init methods
 * run, so a later change takes effect only if they are called again. Start calls Toggle, which
 * shows only the pad for controllerPlatform.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControllerLayoutUI : MonoBehaviour {
    private static ControllerLayoutUI instance = null;
    public static ControllerLayoutUI Instance { get { return instance; } }

    /// <summary>
    /// Only PS4 and Xbox are matched by name in Toggle; every other value shows the Switch pad.
    /// </summary>
    public ControllerPlatform controllerPlatform;
    /// <summary>
    /// L1R1BumpersR3Stick selects sprite index 0 and puts spells on the bumpers; any other value
    /// selects index 1 and puts spells on the triggers.
    /// </summary>
    public ControllerLayoutType controllerLayoutType;
    /// <summary>
    /// Any value assigned in the inspector is replaced in InitRefs by the Image on the child named
    /// "Overlay".
    /// </summary>
    public Image overlayImage;
    //References
    public Sprite[] ps4Images;
    private Image ps4Image;
    private Transform ps4Trans;
    private Text ps4L2;
    private Text ps4L1;
    private Text ps4LeftAnalog;
    private Text ps4Options;
    private Text ps4R2;
    private Text ps4R1;
    private Text ps4Square;
    private Text ps4X;
    private Text ps4Triangle;
    private Text ps4Circle;
    private Text ps4R3;

    /// <summary>
    /// Indexed like ps4Images, so it also needs at least two sprites.
    /// </summary>
    public Sprite[] xboxImages;
    private Image xboxImage;
    private Transform xboxTrans;
    private Text xboxLT;
    private Text xboxLB;
    private Text xboxLeftAnalog;
    private Text xboxMenu;
    private Text xboxRT;
    private Text xboxRB;
    private Text xboxX;
    private Text xboxA;
    private Text xboxY;
    private Text xboxB;
    private Text xboxRightAnalogButton;

    /// <summary>
    /// Indexed 2 in coop, otherwise 0 or 1 by layout type, so it needs three sprites.
    /// </summary>
    public Sprite[] switchImages;
    private Image switchImage;
    private Transform switchTrans;
    private Text switchZL;
    private Text switchL;
    private Text switchMinus;
    private Text switchLeftAnalog;
    private Text switchUp;
    private Text switchLeft;
    private Text switchRight;
    private Text switchDown;
    private Text switchSL;
    private Text switchSR;
    private Text switchSL2;
    private Text switchSR2;
    private Text switchPlus;
    private Text switchZR;
    private Text switchR;
    private Text switchX;
    private Text switchY;
    private Text switchA;
    private Text switchB;
    private Text switchRightAnalog;

    private void Awake() {
        // A duplicate destroys itself and returns before InitRefs, so labels are registered only
        // by the surviving instance.
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        } else {
            instance = this;
        }

        DontDestroyOnLoad(gameObject);

        // References are built in Awake so that Toggle, called from Start, finds all three pad
        // transforms.
        InitRefs();
    }

    private void InitRefs() {
        // The child names used here and in the Init methods must exist; Transform.Find returns
        // null for a missing child, and the chained GetComponent call then throws.
        overlayImage = transform.Find("Overlay").GetComponent<Image>();
        InitPS4Refs();
        InitXboxRefs();
        InitSwitchRefs();
    }

    /// <summary>
    /// Toggle's default argument makes the selected pad and the overlay visible at start.
    /// </summary>
    private void Start() {
        Toggle();
    }

    /// <summary>
    /// Enabling shows the selected pad and hides the others; disabling hides every pad along
    /// with the overlay image.
    /// </summary>
    public void Toggle(bool enable = true) {
        //Toggles this UI element between active and inactive
        overlayImage.enabled = enable;
        // For example, with Xbox and enable false, the overlay and all three pads are hidden; with
        // Xbox and enable true, only the Xbox pad is shown.
        switch (controllerPlatform) {
            case ControllerPlatform.PS4:
                ps4Trans.gameObject.SetActive(enable);
                xboxTrans.gameObject.SetActive(false);
                switchTrans.gameObject.SetActive(false);
                break;
            case ControllerPlatform.Xbox:
                ps4Trans.gameObject.SetActive(false);
                xboxTrans.gameObject.SetActive(enable);
                switchTrans.gameObject.SetActive(false);
                break;
            default:
                ps4Trans.gameObject.SetActive(false);
                xboxTrans.gameObject.SetActive(false);
                switchTrans.gameObject.SetActive(enable);
                break;
        }
    }

    /// <summary>
    /// Registers fixed labels for the stick, Options and face buttons, then registers the shoulder
    /// labels again according to the layout type. R3 is registered only in the bumper layout.
    /// </summary>
    public void InitPS4Refs() {
        ps4Trans = transform.Find("PS4");
        ps4Image = ps4Trans.GetComponent<Image>();
        ps4L2 = ps4Trans.Find("L2").GetComponent<Text>();
        ps4L1 = ps4Trans.Find("L1").GetComponent<Text>();
        ps4LeftAnalog = ps4Trans.Find("LeftAnalog").GetComponent<Text>();
        ps4Options = ps4Trans.Find("Options").GetComponent<Text>();
        ps4R2 = ps4Trans.Find("R2").GetComponent<Text>();
        ps4R1 = ps4Trans.Find("R1").GetComponent<Text>();
        ps4Square = ps4Trans.Find("Square").GetComponent<Text>();
        ps4X = ps4Trans.Find("X").GetComponent<Text>();
        ps4Triangle = ps4Trans.Find("Triangle").GetComponent<Text>();
        ps4Circle = ps4Trans.Find("Circle").GetComponent<Text>();
        ps4R3 = ps4Trans.Find("R3").GetComponent<Text>();
        // The shoulder keys registered here are registered again inside the branch below,
        // sometimes on a different label; what a repeated key does is decided by TextManager.
        TextManager.AddUIRef("keyConfigMenu-spell4", ps4L2);
        TextManager.AddUIRef("keyConfigMenu-menu", ps4L1);
        TextManager.AddUIRef("controllerLayout-move", ps4LeftAnalog);
        TextManager.AddUIRef("controllerLayout-pause", ps4Options);
        TextManager.AddUIRef("keyConfigMenu-spell5", ps4R2);
        TextManager.AddUIRef("keyConfigMenu-map", ps4R1);
        TextManager.AddUIRef("keyConfigMenu-spell0", ps4Square);
        TextManager.AddUIRef("keyConfigMenu-spell1", ps4X);
        TextManager.AddUIRef("keyConfigMenu-spell2", ps4Triangle);
        TextManager.AddUIRef("keyConfigMenu-spell3", ps4Circle);

        // Bumper layout: spell4 on L1, spell5 on R1, menu on L2, and map on R3 (the stick click),
        // with R3 shown and R2 hidden. Otherwise: menu on L1, map on R1, spell4 on L2, spell5 on
        // R2, with R2 shown and R3 hidden.
        if (controllerLayoutType == ControllerLayoutType.L1R1BumpersR3Stick) {
            ps4Image.sprite = ps4Images[0];
            TextManager.AddUIRef("keyConfigMenu-spell4", ps4L1);
            TextManager.AddUIRef("keyConfigMenu-spell5", ps4R1);
            TextManager.AddUIRef("keyConfigMenu-menu", ps4L2);
            TextManager.AddUIRef("keyConfigMenu-map", ps4R3);
            ps4R3.gameObject.SetActive(true);
            ps4R2.gameObject.SetActive(false);
        } else {
            ps4Image.sprite = ps4Images[1];
            TextManager.AddUIRef("keyConfigMenu-menu", ps4L1);
            TextManager.AddUIRef("keyConfigMenu-map", ps4R1);
            TextManager.AddUIRef("keyConfigMenu-spell4", ps4L2);
            TextManager.AddUIRef("keyConfigMenu-spell5", ps4R2);
            ps4R3.gameObject.SetActive(false);
            ps4R2.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Unlike the PS4 setup, the shoulder and trigger keys are registered only inside the layout
    /// branch, not before it.
    /// </summary>
    public void InitXboxRefs() {
        xboxTrans = transform.Find("Xbox");
        xboxImage = xboxTrans.GetComponent<Image>();
        xboxLT = xboxTrans.Find("LT").GetComponent<Text>();
        xboxLB = xboxTrans.Find("LB").GetComponent<Text>();
        xboxLeftAnalog = xboxTrans.Find("LeftAnalog").GetComponent<Text>();
        xboxMenu = xboxTrans.Find("Menu").GetComponent<Text>();
        xboxRT = xboxTrans.Find("RT").GetComponent<Text>();
        xboxRB = xboxTrans.Find("RB").GetComponent<Text>();
        xboxX = xboxTrans.Find("X").GetComponent<Text>();
        xboxA = xboxTrans.Find("A").GetComponent<Text>();
        xboxY = xboxTrans.Find("Y").GetComponent<Text>();
        xboxB = xboxTrans.Find("B").GetComponent<Text>();
        xboxRightAnalogButton = xboxTrans.Find("RightAnalogButton").GetComponent<Text>();
        TextManager.AddUIRef("controllerLayout-move", xboxLeftAnalog);
        TextManager.AddUIRef("controllerLayout-pause", xboxMenu);
        TextManager.AddUIRef("keyConfigMenu-spell0", xboxX);
        TextManager.AddUIRef("keyConfigMenu-spell1", xboxA);
        TextManager.AddUIRef("keyConfigMenu-spell2", xboxY);
        TextManager.AddUIRef("keyConfigMenu-spell3", xboxB);

        // Bumper layout: spell4 on LB, spell5 on RB, menu on LT, map on the right stick button,
        // with RT hidden. Otherwise: menu on LB, map on RB, spells 4 and 5 on LT and RT, with the
        // stick button hidden.
        if (controllerLayoutType == ControllerLayoutType.L1R1BumpersR3Stick) {
            xboxImage.sprite = xboxImages[0];
            TextManager.AddUIRef("keyConfigMenu-spell4", xboxLB);
            TextManager.AddUIRef("keyConfigMenu-spell5", xboxRB);
            TextManager.AddUIRef("keyConfigMenu-menu", xboxLT);
            TextManager.AddUIRef("keyConfigMenu-map", xboxRightAnalogButton);
            xboxRightAnalogButton.gameObject.SetActive(true);
            xboxRT.gameObject.SetActive(false);
        } else {
            xboxImage.sprite = xboxImages[1];
            TextManager.AddUIRef("keyConfigMenu-menu", xboxLB);
            TextManager.AddUIRef("keyConfigMenu-map", xboxRB);
            TextManager.AddUIRef("keyConfigMenu-spell4", xboxLT);
            TextManager.AddUIRef("keyConfigMenu-spell5", xboxRT);
            xboxRightAnalogButton.gameObject.SetActive(false);
            xboxRT.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The coop flag is checked before the layout type, so coop always uses sprite 2 whatever
    /// controllerLayoutType says. Labels that no branch toggles (ZL, L, LeftAnalog, Plus, R and the
    /// four face buttons) keep the active state they have in the scene.
    /// </summary>
    public void InitSwitchRefs() {
        switchTrans = transform.Find("Switch");
        switchImage = switchTrans.GetComponent<Image>();
        switchZL = switchTrans.Find("ZL").GetComponent<Text>();
        switchL = switchTrans.Find("L").GetComponent<Text>();
        switchMinus = switchTrans.Find("Minus").GetComponent<Text>();
        switchLeftAnalog = switchTrans.Find("LeftAnalog").GetComponent<Text>();
        switchUp = switchTrans.Find("Up").GetComponent<Text>();
        switchLeft = switchTrans.Find("Left").GetComponent<Text>();
        switchRight = switchTrans.Find("Right").GetComponent<Text>();
        switchDown = switchTrans.Find("Down").GetComponent<Text>();
        switchSL = switchTrans.Find("SL").GetComponent<Text>();
        switchSR = switchTrans.Find("SR").GetComponent<Text>();
        switchPlus = switchTrans.Find("Plus").GetComponent<Text>();
        switchZR = switchTrans.Find("ZR").GetComponent<Text>();
        switchR = switchTrans.Find("R").GetComponent<Text>();
        switchX = switchTrans.Find("X").GetComponent<Text>();
        switchY = switchTrans.Find("Y").GetComponent<Text>();
        switchA = switchTrans.Find("A").GetComponent<Text>();
        switchB = switchTrans.Find("B").GetComponent<Text>();
        switchRightAnalog = switchTrans.Find("RightAnalog").GetComponent<Text>();
        switchSL2 = switchTrans.Find("SL2").GetComponent<Text>();
        switchSR2 = switchTrans.Find("SR2").GetComponent<Text>();

        // In coop every action key is registered twice, once for a left-side control and once for
        // a right-side control: menu on ZL and ZR, spell0 on Up and Y, spell4 on SL and SR2. All
        // the d-pad, Minus, SL/SR and second-side labels are shown.
        if (GameController.coopOn) {
            switchImage.sprite = switchImages[2];
            TextManager.AddUIRef("keyConfigMenu-menu", switchZL);
            TextManager.AddUIRef("keyConfigMenu-map", switchL);
            TextManager.AddUIRef("controllerLayout-pause", switchMinus);
            TextManager.AddUIRef("controllerLayout-move", switchLeftAnalog);
            TextManager.AddUIRef("keyConfigMenu-spell0", switchUp);
            TextManager.AddUIRef("keyConfigMenu-spell1", switchLeft);
            TextManager.AddUIRef("keyConfigMenu-spell2", switchRight);
            TextManager.AddUIRef("keyConfigMenu-spell3", switchDown);
            TextManager.AddUIRef("keyConfigMenu-spell4", switchSL);
            TextManager.AddUIRef("keyConfigMenu-spell5", switchSR);
            switchMinus.gameObject.SetActive(true);
            switchUp.gameObject.SetActive(true);
            switchLeft.gameObject.SetActive(true);
            switchRight.gameObject.SetActive(true);
            switchDown.gameObject.SetActive(true);
            switchSL.gameObject.SetActive(true);
            switchSR.gameObject.SetActive(true);
            TextManager.AddUIRef("keyConfigMenu-menu", switchZR);
            TextManager.AddUIRef("keyConfigMenu-map", switchR);
            TextManager.AddUIRef("controllerLayout-pause", switchPlus);
            TextManager.AddUIRef("keyConfigMenu-spell2", switchX);
            TextManager.AddUIRef("keyConfigMenu-spell0", switchY);
            TextManager.AddUIRef("keyConfigMenu-spell3", switchA);
            TextManager.AddUIRef("keyConfigMenu-spell1", switchB);
            TextManager.AddUIRef("controllerLayout-move", switchRightAnalog);
            TextManager.AddUIRef("keyConfigMenu-spell5", switchSL2);
            TextManager.AddUIRef("keyConfigMenu-spell4", switchSR2);
            switchZR.gameObject.SetActive(true);
            switchRightAnalog.gameObject.SetActive(true);
            switchSL2.gameObject.SetActive(true);
            switchSR2.gameObject.SetActive(true);
        } else if (controllerLayoutType == ControllerLayoutType.L1R1BumpersR3Stick) {
            switchImage.sprite = switchImages[0];
            TextManager.AddUIRef("keyConfigMenu-menu", switchZL);
            TextManager.AddUIRef("keyConfigMenu-spell4", switchL);
            TextManager.AddUIRef("controllerLayout-move", switchLeftAnalog);
            switchMinus.gameObject.SetActive(false);
            switchUp.gameObject.SetActive(false);
            switchLeft.gameObject.SetActive(false);
            switchRight.gameObject.SetActive(false);
            switchDown.gameObject.SetActive(false);
            switchSL.gameObject.SetActive(false);
            switchSR.gameObject.SetActive(false);
            TextManager.AddUIRef("controllerLayout-pause", switchPlus);
            TextManager.AddUIRef("keyConfigMenu-spell5", switchR);
            TextManager.AddUIRef("keyConfigMenu-spell2", switchX);
            TextManager.AddUIRef("keyConfigMenu-spell0", switchY);
            TextManager.AddUIRef("keyConfigMenu-spell3", switchA);
            TextManager.AddUIRef("keyConfigMenu-spell1", switchB);
            TextManager.AddUIRef("keyConfigMenu-map", switchRightAnalog);
            switchZR.gameObject.SetActive(false);
            switchRightAnalog.gameObject.SetActive(true);
            switchSL2.gameObject.SetActive(false);
            switchSR2.gameObject.SetActive(false);
        } else {
            switchImage.sprite = switchImages[1];
            TextManager.AddUIRef("keyConfigMenu-spell4", switchZL);
            TextManager.AddUIRef("keyConfigMenu-menu", switchL);
            TextManager.AddUIRef("controllerLayout-move", switchLeftAnalog);
            switchMinus.gameObject.SetActive(false);
            switchUp.gameObject.SetActive(false);
            switchLeft.gameObject.SetActive(false);
            switchRight.gameObject.SetActive(false);
            switchDown.gameObject.SetActive(false);
            switchSL.gameObject.SetActive(false);
            switchSR.gameObject.SetActive(false);
            TextManager.AddUIRef("controllerLayout-pause", switchPlus);
            TextManager.AddUIRef("keyConfigMenu-spell5", switchZR);
            TextManager.AddUIRef("keyConfigMenu-map", switchR);
            TextManager.AddUIRef("keyConfigMenu-spell2", switchX);
            TextManager.AddUIRef("keyConfigMenu-spell0", switchY);
            TextManager.AddUIRef("keyConfigMenu-spell3", switchA);
            TextManager.AddUIRef("keyConfigMenu-spell1", switchB);
            TextManager.AddUIRef("keyConfigMenu-map", switchRightAnalog);
            switchZR.gameObject.SetActive(true);
            switchRightAnalog.gameObject.SetActive(false);
            switchSL2.gameObject.SetActive(false);
            switchSR2.gameObject.SetActive(false);
        }
    }
}
