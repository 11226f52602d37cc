/*
 * Shows frost wings that follow a transform. Initialize sets the follow target and then chooses
 * sorting layers and a height offset from the parent entity's facing direction. Facing up or down
 * puts both wings on "Effect", with offsets of 0.15 and 0.4. Facing left moves the right wing to
 * "Actor", facing right moves the left wing there, and both sideways cases use 0.2. The "Spread"
 * animation then restarts from its beginning. EndAnim breaks the wings into icicle particles.
 */
using UnityEngine;

public class FrostWing : MonoBehaviour
{
  private static GameObject _prefab;
  private Entity parentEntity;
  public Animator anim;
  public FollowTransform follow;
  public SortSpriteLayer leftSorter;
  public SortSpriteLayer rightSorter;
  public SpriteRenderer leftSprite;
  public SpriteRenderer rightSprite;

  public static GameObject Prefab
  {
    get
    {
      if (_prefab == null)
        FrostWing._prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FrostWing.prefab");
      return FrostWing._prefab;
    }
  }

  /// <summary>
  /// parentEnt must not be null, because its facing direction is read right away.
  /// </summary>
  public void Initialize(Entity parentEnt, Transform followTrans)
  {
    this.parentEntity = parentEnt;
    this.follow.followTransform = followTrans;
    switch (this.parentEntity.facingDirection)
    {
      case FacingDirection.Up:
        // The sorter component and the sprite renderer both get the same layer, so the two stay in
        // agreement.
        this.leftSorter.sortingLayer = "Effect";
        this.leftSprite.sortingLayerName = "Effect";
        this.rightSorter.sortingLayer = "Effect";
        this.rightSprite.sortingLayerName = "Effect";
        this.follow.followOffset = Vector3.up * 0.15f;
        break;
      case FacingDirection.Down:
        this.leftSorter.sortingLayer = "Effect";
        this.leftSprite.sortingLayerName = "Effect";
        this.rightSorter.sortingLayer = "Effect";
        this.rightSprite.sortingLayerName = "Effect";
        this.follow.followOffset = Vector3.up * 0.4f;
        break;
      case FacingDirection.Left:
        this.leftSorter.sortingLayer = "Effect";
        this.leftSprite.sortingLayerName = "Effect";
        this.rightSorter.sortingLayer = "Actor";
        this.rightSprite.sortingLayerName = "Actor";
        this.follow.followOffset = Vector3.up * 0.2f;
        break;
      case FacingDirection.Right:
        this.leftSorter.sortingLayer = "Actor";
        this.leftSprite.sortingLayerName = "Actor";
        this.rightSorter.sortingLayer = "Effect";
        this.rightSprite.sortingLayerName = "Effect";
        this.follow.followOffset = Vector3.up * 0.2f;
        break;
    }
    // Normalized time 0 restarts the clip even if it is already playing.
    this.anim.Play("Spread", -1, 0.0f);
  }

  private void EndAnim()
  {
    // Emits four icicle-break particles at the position of each wing sprite.
    PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(new int?(4), new Vector3?(this.leftSprite.transform.position));
    PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(new int?(4), new Vector3?(this.rightSprite.transform.position));
  }
}
