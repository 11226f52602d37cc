/*
 * Lets its holder clear enemy projectiles when hit by a projectile, after which a cooldown
 * follows. While the item is active, every projectile shot anywhere whose attack's skill category
 * contains "Enemy" is collected into a list through a static shoot event. When the holder takes
 * real damage from an attack whose game object has a Projectile in its parents, each collected
 * projectile is reset and the list is emptied. A 16-second cooldown stopwatch then blocks further
 * triggers. The item bar shows Active when the item can trigger and Disabled during the cooldown.
 */
using System.Collections.Generic;

public class DestroyEnemyProjectilesOnHit : OnTakeDamageItem {
  public static string staticID = "DestroyEnemyProjectilesOnHit";

  private bool itemHeld;
  private List<Projectile> enemyProjectiles = new List<Projectile>();
  private ChaosQuickStopwatch cdStopwatch = new ChaosQuickStopwatch(
      /* givenMaxTime = */ 16.0f);

  public DestroyEnemyProjectilesOnHit() {
    ID = DestroyEnemyProjectilesOnHit.staticID;
    category = Item.Category.Defense;
    activateOnActual = true;
  }

  public override void Activate() {
    // With no parent entity, neither base activation nor the event subscription happens.
    if (parentEntity == null)
      return;

    base.Activate();
    itemHeld = true;
    SetItemBarStatus();
    Projectile.projectileShootEvent -= OnProjectileShoot;
    // Removing the handler before adding it keeps only one subscription per instance.
    Projectile.projectileShootEvent += OnProjectileShoot;
  }

  public override void Deactivate() {
    if (parentEntity == null)
      return;

    base.Deactivate();
    itemHeld = false;
    RemoveFromItemBar();
    // Dropping the list here means projectiles collected while the item was held are not reset
    // later.
    enemyProjectiles.Clear();
    Projectile.projectileShootEvent -= OnProjectileShoot;
  }

  private void OnProjectileShoot(Projectile proj) {
    if (proj != null && proj.attackBox != null && proj.attackBox.atkInfo != null
        && proj.attackBox.atkInfo.skillCategory.Contains("Enemy"))
      enemyProjectiles.Add(proj);
  }

  public override void OnTakeDamageActual(AttackInfo givenAtkInfo,
                                          Entity givenEnt) {
    if (parentEntity == null || itemHeld == false ||
        cdStopwatch.IsRunning == true)
      return;

    // Only hits whose attack object belongs to a projectile trigger the clear. Melee or
    // non-projectile damage is ignored and does not start the cooldown.
    if (givenAtkInfo.gameObject == null || givenAtkInfo.gameObject.
        GetComponentInParent<Projectile>() == null)
      return;

    for (int i = 0; i < enemyProjectiles.Count; i++) {
      // Projectiles that have been destroyed since they were collected compare equal to null and
      // are skipped.
      if (enemyProjectiles[i] != null)
        enemyProjectiles[i].ResetProjectile();
    }

    enemyProjectiles.Clear();
    parentEntity.StartCoroutine(StartCooldownTimer());
  }

  private void SetItemBarStatus() {
    if (itemHeld == false)
      return;

    if (cdStopwatch.IsRunning == true)
      UpdateItemBar(ItemStatusBar.ItemState.Disabled);
    else
      UpdateItemBar(ItemStatusBar.ItemState.Active);
  }

  private System.Collections.IEnumerator StartCooldownTimer() {
    cdStopwatch.IsRunning = true;
    SetItemBarStatus();

    while (cdStopwatch.IsRunning == true)
      yield return null;

    SetItemBarStatus();
  }
}
