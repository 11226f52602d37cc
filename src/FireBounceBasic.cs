public partial class Player
{
    /// <summary>
    /// Defines the behavior for the FireBounceBasic state, which handles Garick's basic skill.
    /// </summary>
    public partial class FireBounceBasic : Player.MeleeAttackState
    {
        #region Static Fields

        /// <summary>Static ID used to identify the FireBounceBasic state.</summary>
        public static string staticID = "FireBounceBasic";

        #endregion

        #region Methods

        /// <summary>
        /// Creates a new fire bounce instance.
        /// </summary>
        private void CreateFireBounce()
        {
            // The projectile is kept in currentFB, so a second call replaces the reference without
            // stopping the earlier projectile.
            currentFB = (FireBounce)Projectile.CreateProjectile(parent, FireBounce.Prefab, parent.transform.position);
            currentFB.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            // The knockback follows the input direction rather than the hit angle, so targets are
            // pushed along the throw line.
            currentFB.attackBox.knockbackOverwriteVector = inputVector;
            currentFB.moveVector = inputVector;
            currentFB.isEmpowered = IsEmpowered;

            // The burst is emitted at the attack origin, not at the projectile spawn, rotated to
            // face the input direction.
            PoolManager.GetPoolItem<FireBurst>().EmitSingle(3, parent.attackOriginTrans.position, null, Globals.GetRotationVector(inputVector));
        }

        #endregion
    }
}
