/// <summary>
/// Makes shot projectiles always win collisions when their attack info's skill category equals this
/// item's parentSkillCategory. Activate subscribes SetProjectileWin to the static projectile-shoot
/// event, removing it first so repeated activation leaves one handler, and Deactivate unsubscribes
/// it. Projectiles lacking an attack box or attack info are left unchanged.
/// </summary>
public class AlwaysWinProjectiles : Item
{
    public AlwaysWinProjectiles()
    {
        ID = staticID;
        category = Item.Category.Misc;
    }

    public override void Activate()
    {
        Projectile.projectileShootEvent -= new Projectile.ProjectileShootEvent(SetProjectileWin);
        Projectile.projectileShootEvent += new Projectile.ProjectileShootEvent(SetProjectileWin);
    }

    public override void Deactivate()
    {
        Projectile.projectileShootEvent -= new Projectile.ProjectileShootEvent(SetProjectileWin);
    }

    public void SetProjectileWin(Projectile givenProj)
    {
        if (givenProj.attackBox != null && givenProj.attackBox.atkInfo != null
            && givenProj.attackBox.atkInfo.skillCategory == parentSkillCategory)
        {
            givenProj.alwaysWinCollision = true;
        }
    }

    public static string staticID = "AlwaysWinProjectiles";
}
