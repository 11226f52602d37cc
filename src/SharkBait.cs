/*
 * Turns a landed bait into a shark attack. When the bait lands with a player set, it spawns an
 * allied IceDecoy dressed like that player, then a Shark linked to the decoy, plus an ice burst,
 * and finally destroys itself. Both spawned objects use the bait's skill category and ID, and get
 * namePostfix appended to their names.
 */
using UnityEngine;

using Chaos;

public class SharkBait : ThrownItem
{
    private static GameObject _prefab;
    public string namePostfix = string.Empty;

    public string skillCategory;
    public string skillID;

    public Player player;
    public Sprite[] decoySprites;

    IceDecoy currentID;
    Shark currentShark;

    public bool isEmpowered;

    Vector2 currentPosition;

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
                _prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/SharkBait.prefab");
            return _prefab;
        }
    }

    public override void Awake()
    {
        base.Awake();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    public override void OnLanding()
    {
        base.OnLanding();
        // Without a player, nothing is spawned and the bait object is not destroyed here.
        if (player == null)
            return;

        currentPosition = transform.position;
        currentID = Globals.ChaosInst<IceDecoy>(IceDecoy.Prefab, null, currentPosition);
        currentID.parentGroup = GameController.allies;
        currentID.attack.SetAttackInfo(skillCategory, skillID, 1, false);
        currentID.duration = 3F;
        currentID.facingDirection = player.facingDirection;
        currentID.isFacingRight = player.isFacingRight;
        currentID.spriteRenderer.sprite = decoySprites.GetRandomValue();
        // A new material copied from the bait's keeps later changes to the decoy's material away
        // from the bait's material.
        currentID.spriteRenderer.material = new Material(spriteRenderer.material);
        currentID.spriteRenderer.color = Color.white;
        currentID.shadowTrans.localPosition = player.shadowSprite.transform.localPosition;
        currentID.shadowTrans.localScale = player.shadowSprite.transform.localScale;

        currentID.hurtBoxTransform.name = "AllyHurtBox";
        currentID.floorContact.name = "AllyFloorContact";
        currentID.floorContact.layer = LayerMask.NameToLayer("AllyFloorContact");
        currentID.hurtBoxTransform.gameObject.SetActive(true);
        // The decoy gets 9999 base health and a duration of 3; the shark destroys it when its
        // chomp starts.
        currentID.health.healthStat.SetInitialBaseValue(9999F);

        GameObject currentIDObj = currentID.gameObject;
        currentIDObj.name += namePostfix;

        currentID.light.intensity = 1.5F;
        SoundManager.PlayAudioWithDistance("SummonShark", currentPosition);
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(25, currentPosition);
        WaterDropEmitter.EmitCircle(currentPosition, 2, 10, 2F);

        currentShark = Globals.ChaosInst<Shark>(Shark.Prefab, transform.parent, currentPosition);
        currentShark.attack.SetAttackInfo(skillCategory, skillID, 1, false);
        // This link lets the shark remove itself if the decoy falls, and remove the decoy when it
        // chomps.
        currentShark.iceDecoy = currentID;
        GameObject currentSharkObj = currentShark.gameObject;
        currentSharkObj.name += namePostfix;

        // An empowered bait scales the shark by 1.5, bites at level 3 instead of 2, and uses burst
        // scale 2.75 instead of 1.75.
        if (isEmpowered)
        {
            currentShark.transform.localScale *= 1.5F;

            currentShark.biteAtkLevel = 3;
            IceBurst.CreateBurst(currentPosition, skillCategory, skillID, 4, 2.75F);
        }
        else
        {
            currentShark.biteAtkLevel = 2;
            IceBurst.CreateBurst(currentPosition, skillCategory, skillID, 4, 1.75F);
        }
        CameraController.ShakeCamera(0.5F, false);

        Destroy(gameObject);
    }
}
