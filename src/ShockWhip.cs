using UnityEngine;

/// <summary>
/// Lightning whip lashed along an aim vector. It stays at a fixed offset from the transform it
/// follows (the caster's attack origin) until its owner destroys it; its Attack carries the
/// skill's hit and knocks targets along the aim.
/// </summary>
public class ShockWhip : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ShockWhip.prefab")); }
    }

    [HideInInspector] public Attack attack;
    [HideInInspector] public Transform spriteTrans;

    Transform followTrans;
    Vector3 followOffset;

    /// <summary>
    /// Spawns a whip at givenPosition turned along givenVector, set to the given skill, and keeps
    /// it at givenOffset from followTransform when one is given.
    /// </summary>
    public static ShockWhip Create(Vector3 givenPosition, string skillCategory, string skillID, int skillLevel, Vector2 givenVector,
                                   FacingDirection facingDirection, Transform followTransform = null, Vector3 givenOffset = default(Vector3))
    {
        ShockWhip newWhip = Globals.ChaosInst<ShockWhip>(Prefab, null, givenPosition, Globals.GetRotationQuaternion(givenVector));
        newWhip.Init(skillCategory, skillID, skillLevel, givenVector, facingDirection, followTransform, givenOffset);
        return newWhip;
    }

    void Awake()
    {
        attack = GetComponentInChildren<Attack>();
        SpriteRenderer whipSprite = GetComponentInChildren<SpriteRenderer>();
        spriteTrans = whipSprite != null ? whipSprite.transform : null;
    }

    public void Init(string skillCategory, string skillID, int skillLevel, Vector2 givenVector, FacingDirection facingDirection,
                     Transform followTransform, Vector3 givenOffset)
    {
        followTrans = followTransform;
        followOffset = givenOffset;

        if (attack != null)
        {
            attack.SetAttackInfo(skillCategory, skillID, skillLevel, false);
            attack.knockbackOverwriteVector = givenVector;
        }

        // A whip lashed by a caster facing left is turned past 90 degrees, so its sprite is
        // mirrored on its own y axis to stay upright. The sprite's scale is used because the
        // caller sets the whip's own scale.
        if (facingDirection == FacingDirection.Left && spriteTrans != null && spriteTrans != transform)
        {
            Vector3 spriteScale = spriteTrans.localScale;
            spriteScale.y = -Mathf.Abs(spriteScale.y);
            spriteTrans.localScale = spriteScale;
        }

        FollowTarget();
    }

    void LateUpdate()
    {
        FollowTarget();
    }

    void FollowTarget()
    {
        // A destroyed follow target compares equal to null; the whip then stays where it is.
        if (followTrans != null)
            transform.position = followTrans.position + followOffset;
    }
}
