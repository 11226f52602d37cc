/*
 * Loads the prefab on first use and keeps it. Awake replaces anim and followTrans with the
 * components found on the same object.
 */
using UnityEngine;

public class FireWings : MonoBehaviour
{
  private static GameObject _prefab;
  public FollowTransform followTrans;
  public Animator anim;

  public static GameObject Prefab
  {
    get
    {
      if (_prefab == null)
        FireWings._prefab = ChaosBundle.Get("Assets/Prefabs/Effects/Fire/FireWings.prefab");
      return FireWings._prefab;
    }
  }

  private void Awake()
  {
    this.anim = this.GetComponent<Animator>();
    this.followTrans = this.GetComponent<FollowTransform>();
  }
}
