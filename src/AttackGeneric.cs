using System.Collections;
using UnityEngine;

/// <summary>
/// Pooled hitbox that turns on briefly and then disables itself for reuse.
/// </summary>
public class AttackGeneric : MonoBehaviour
{
    public Attack attack;

    public CircleCollider2D circleCollider;

    public BoxCollider2D boxCollider;

    // So it can be moved with an object
    public FollowTransform followScript;

    // The number of frames it should remain active for
    private int activeFrameCount = 1;

    // Just to make sure Reset gets called first
    private bool initReset = true;

    private void Start()
    {
        // Reset runs only on the first Start, so the object begins inactive with both colliders
        // off.
        if (initReset)
        {
            initReset = false;
            Reset();
        }
    }

    /// <summary>
    /// Zero or negative seconds means a single physics step instead of a timed window.
    /// </summary>
    public void CircleAttack(Vector3 atkPos, float radius = 0.5f, float seconds = 0f)
    {
        transform.position = atkPos;
        circleCollider.radius = radius;

        attack.collider = circleCollider;
        // Must activate the object before starting the coroutine; Unity cannot run coroutines on
        // an inactive object.
        gameObject.SetActive(true);

        if (seconds > 0)
            StartCoroutine(EnableForSeconds(true, seconds));
        else
            StartCoroutine(EnableForOneFrame(true));
    }

    public void CircleAttack(Vector3 atkPos, string skillCat, string skillID, int skillLevel = 1, bool isUltimate = false, float radius = 0.5f, float seconds = 0f)
    {
        attack.SetAttackInfo(skillCat, skillID, skillLevel, isUltimate);
        CircleAttack(atkPos, radius, seconds);
    }

    public void CircleAttack(Vector3 atkPos, AttackInfo atkInfo, float radius = 0.5f, float seconds = 0f)
    {
        attack.SetAttackInfo(atkInfo);
        CircleAttack(atkPos, radius, seconds);
    }

    public void CircleAttack(Vector3 atkPos, Player.SkillState playerSkillState, float radius = 0.5f, float seconds = 0f)
    {
        attack.SetAttackInfo(playerSkillState.parent.skillCategory, playerSkillState.skillID, playerSkillState.currentLevel, playerSkillState.isUltimate);
        CircleAttack(atkPos, radius, seconds);
    }

    public void RectAttack(Vector3 atkPos, float newX = 1f, float newY = 1f, float newXOffset = 0f, float newYOffset = 0f, Vector3 rotationVec = default(Vector3), float seconds = 0f)
    {
        transform.position = atkPos;
        // Rotation set here stays until the next RectAttack; Reset does not clear it.
        transform.localEulerAngles = rotationVec;
        boxCollider.size = new Vector2(newX, newY);
        boxCollider.offset = new Vector2(newXOffset, newYOffset);

        attack.collider = boxCollider;
        gameObject.SetActive(true);

        if (seconds > 0f)
            StartCoroutine(EnableForSeconds(false, seconds));
        else
            StartCoroutine(EnableForOneFrame(false));
    }

    /// <summary>
    /// Takes skillID before skillCat, the reverse of the CircleAttack overload, but passes them on
    /// in the right order.
    /// </summary>
    public void RectAttack(Vector3 atkPos, string skillID, string skillCat, int skillLevel = 1, bool isUltimate = false, float newX = 1f, float newY = 1f, float newXOffset = 0f, float newYOffset = 0f, Vector3 rotationVec = default(Vector3), float seconds = 0f)
    {
        attack.SetAttackInfo(skillCat, skillID, skillLevel, isUltimate);
        RectAttack(atkPos, newX, newY, newXOffset, newYOffset, rotationVec, seconds);
    }

    public void RectAttack(Vector3 atkPos, Player.SkillState playerSkillState, float newX = 1f, float newY = 1f, float newXOffset = 0f, float newYOffset = 0f, Vector3 rotationVec = default(Vector3), float seconds = 0f)
    {
        attack.SetAttackInfo(playerSkillState.parent.skillCategory, playerSkillState.skillID, playerSkillState.currentLevel, playerSkillState.isUltimate);
        RectAttack(atkPos, newX, newY, newXOffset, newYOffset, rotationVec, seconds);
    }

    /// <summary>
    /// Deactivating the object also stops any coroutine still running on it.
    /// </summary>
    public void Reset()
    {
        attack.knockbackOverwriteVector = Vector2.zero;

        // Make sure to detach it since it will get pooled and if it stays attached could cause issues
        followScript.followTransform = null;

        circleCollider.enabled = false;
        boxCollider.enabled = false;
        gameObject.SetActive(false);
    }

    // Turn on collider for a certain amount of seconds
    private IEnumerator EnableForSeconds(bool isCircle = false, float seconds = 0.125f)
    {
        // An enabled collider means the object was reused while a previous swing is active; the
        // new one is dropped and the old timer still ends it.
        if (circleCollider.enabled || boxCollider.enabled)
        {
            Debug.Log("WARNING: RECYCLED GENERIC ATTACK!");
            yield break;
        }

        if (isCircle)
            circleCollider.enabled = true;
        else
            boxCollider.enabled = true;
        // Example: with 0.125 seconds, the hitbox lasts about 7 or 8 frames at 60 per second.
        yield return new WaitForSeconds(seconds);

        // If the collider is NOT ready to reset (Enabled because there's 2 frames worth of hitboxes for a single frame swing), wait one physics timestep
        if (Time.inFixedTimeStep)
            yield return new WaitForFixedUpdate();

        Reset();
    }

    // Turn on the collider for one frame (2 Frames to include frame drops)
    private IEnumerator EnableForOneFrame(bool isCircle = false)
    {
        if (circleCollider.enabled || boxCollider.enabled)
        {
            Debug.Log("WARNING: RECYCLED GENERIC ATTACK!");
            yield break;
        }

        if (isCircle)
            circleCollider.enabled = true;
        else
            boxCollider.enabled = true;

        // Waits one physics step so the collider is seen by at least one physics update.
        yield return new WaitForFixedUpdate();

        // If the collider is NOT ready to reset (Enabled because there's 2 frames worth of hitboxes for a single frame swing), wait one physics timestep
        if (Time.inFixedTimeStep)
            yield return new WaitForFixedUpdate();

        Reset();
    }
}
