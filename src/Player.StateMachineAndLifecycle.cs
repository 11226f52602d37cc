/*
 * Sets up and manages one player's lifetime. InitFSM registers every named state with the player's
 * finite state machine and starts it in Idle. Spawn, AssignPlayerID and UpdateActivePlayers place
 * the player in the world and in GameController's shared playerScripts and activePlayers arrays,
 * and OnDestroy undoes that registration. Show, Hide and ResetPlayer switch the visuals and
 * restore position, health, overdrive and cooldowns. Static helpers snap raw stick input to
 * directions, the teleport helpers move the player directly or through the TeleToLoc state via
 * reqTeleLocation, ModifySkills applies mods or callbacks across skillStates, and RecordTilePos
 * checks the tile grid and moves the player off walls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public partial class Player : Entity
{
   /// <summary>
   /// Builds a fresh FSM and registers every state the player can enter, grouped by comment into
   /// base states and one block of skill states per element. Calling it again replaces the previous
   /// fsm object. Most skill states are built with only (fsm, this), while the base states get an
   /// explicit name string. Those strings are what ChangeState looks up elsewhere in this file,
   /// such as "Idle", "Dead" and "TeleToLoc".
   /// </summary>
   private void InitFSM()
   {
     fsm = new FSM();
     // This must match the name given to IdleState below, because ResetPlayer returns to
     // defaultStateName rather than to the literal "Idle".
     fsm.defaultStateName = "Idle";

     //// default states ////
     fsm.AddState(new IdleState("Idle", fsm, this));
     fsm.AddState(new RunState("Run", fsm, this));
     fsm.AddState(new PlayerHurtState("Hurt", fsm, this));
     fsm.AddState(new DeadState("Dead", fsm, this));
     fsm.AddState(new PlayerFallState("Fall", fsm, this));
     fsm.AddState(new PlayerTeleToLocState("TeleToLoc", fsm, this));
     fsm.AddState(new PlayerFrozenState("Frozen", fsm, this));
     // Unlike the states above, this and the skill states that follow take no name argument, so
     // the name they register under comes from their own constructors.
     fsm.AddState(new SlideState(fsm, this));
     fsm.AddState(new ParryState(fsm, this));
     fsm.AddState(new PausedState("Paused", fsm, this));

     //// basic attacks ////
     fsm.AddState(new FlameStrikeBasic(fsm, this));
     fsm.AddState(new UseFireOrbBasic(fsm, this));
     fsm.AddState(new FlameCrossBasic(fsm, this));
     fsm.AddState(new FireBounceBasic(fsm, this));

     //// Dash ////
     fsm.AddState(new FlameShieldDash(fsm, this));
     fsm.AddState(new FireDashState(fsm, this));
     fsm.AddState(new MagmaBombDash(fsm, this));
     fsm.AddState(new FireMineDash(fsm, this));

     //// NormalEmpowerState ////
     fsm.AddState(new BerserkState(fsm, this));

     //// CircleEmpowerState ////
     fsm.AddState(new UseCircleBurner(fsm, this));

     //// StraightEmpowerState ////
     fsm.AddState(new UseRisingDragon(fsm, this));

     //// Use AOE skills
     fsm.AddState(new UseFlameLeap(fsm, this));

     //// sub env skills
     fsm.AddState(new UseExplosiveCharge(fsm, this));
     fsm.AddState(new UseFlamePunch(fsm, this));
     fsm.AddState(new UseFlameWolf(fsm, this));
     fsm.AddState(new UseFlameSwirl(fsm, this));
     fsm.AddState(new UseBlazingBlitz(fsm, this));
     fsm.AddState(new UseBlazingCombo(fsm, this));

     //// main env skill
     fsm.AddState(new UseFireBlastState(fsm, this));

     //// summon skill
     fsm.AddState(new SummonHomingMissilesState(fsm, this));

     // shoot states //
     fsm.AddState(new UseFlameReturner(fsm, this));
     fsm.AddState(new ShootFireArc(fsm, this));
     fsm.AddState(new ShootFireball(fsm, this));
     fsm.AddState(new UseFlakField(fsm, this));
     fsm.AddState(new UseFlameSlash(fsm, this));
     fsm.AddState(new UseFlameBuster(fsm, this));
     fsm.AddState(new UseVacuumFlame(fsm, this));
     fsm.AddState(new UseFireBeam(fsm, this));

     // channeling states //
     fsm.AddState(new UseCombustionWave(fsm, this));
     fsm.AddState(new SummonFireWall(fsm, this));
     fsm.AddState(new UseFireBombard(fsm, this));

     // simulator states //
     fsm.AddState(new SummonMeteorStrikeState(fsm, this));
     fsm.AddState(new UseFlameTrap(fsm, this));
     fsm.AddState(new UseFlameSeekers(fsm, this));

     // follow states //
     fsm.AddState(new UseFireMinion(fsm, this));
     fsm.AddState(new UseFireWard(fsm, this));
     



     //// Basic attacks ////
     fsm.AddState(new WindSlashBasic(fsm, this));
     fsm.AddState(new UseAirStreakBasic(fsm, this));
     fsm.AddState(new AirSpinBasic(fsm, this));
     fsm.AddState(new AirDartBasic(fsm, this));

     /// Dash ///
     fsm.AddState(new DashState(fsm, this));
     fsm.AddState(new SlicingFieldDash(fsm, this));
     fsm.AddState(new AirTrapDash(fsm, this));
     fsm.AddState(new AirChannelDash(fsm, this));
     fsm.AddState(new UseWindDefense(fsm, this));

     //// NormalEmpowerState ////
     fsm.AddState(new UseAeroRing(fsm, this));

     //// CircleEmpowerState ////
     fsm.AddState(new UseVortexOrbital(fsm, this));

     //// StraightEmpowerState ////
     fsm.AddState(new UseBabylonScales(fsm, this));

     //// Use AOE skills
     fsm.AddState(new SummonTornadoState(fsm, this));

     //// sub env skills
     fsm.AddState(new UseWhirlwind(fsm, this));
     fsm.AddState(new UseHeroicLeap(fsm, this));
     fsm.AddState(new UseWindSlam(fsm, this));
     fsm.AddState(new UseTornadoKick(fsm, this));
     fsm.AddState(new UseAeroRipple(fsm, this));
     fsm.AddState(new UseSlicingBarrage(fsm, this));

     //// main env skill
     fsm.AddState(new SummonTumbleFistState(fsm, this));

     // shoot states //
     fsm.AddState(new UseDragonBreath(fsm, this));
     fsm.AddState(new UseVortexWave(fsm, this));
     fsm.AddState(new ShootArrowState(fsm, this));
     fsm.AddState(new ShootVacuumShot(fsm, this));
     fsm.AddState(new SwordThrowState(fsm, this));

     // channeling states //
     fsm.AddState(new UseMindControlCloud(fsm, this));
     fsm.AddState(new UseWindFalcon(fsm, this));
     fsm.AddState(new UseTwister(fsm, this));
     fsm.AddState(new UseAirSentry(fsm, this));

     // simulator states //
     fsm.AddState(new UseWindBall(fsm, this));
     fsm.AddState(new MultiShotState(fsm, this));
     fsm.AddState(new UseSonicBoom(fsm, this));
     fsm.AddState(new UseAirWave(fsm, this));
     fsm.AddState(new UseWindSeekers(fsm, this));

     // follow states //
     fsm.AddState(new UseWindMinion(fsm, this));
     fsm.AddState(new UseWindWard(fsm, this));
    



     //// Basic attacks ////
     fsm.AddState(new EarthSpikeBasic(fsm, this));
     fsm.AddState(new VineWhipBasic(fsm, this));
     fsm.AddState(new UseEarthAxeBasic(fsm, this));
     fsm.AddState(new UseRockThrowBasic(fsm, this));

     /// Dash ///
     fsm.AddState(new EarthDashState(fsm, this));
     fsm.AddState(new PoisonDash(fsm, this));
     fsm.AddState(new VinePullDash(fsm, this));
     fsm.AddState(new VineDash(fsm, this));

     //// CircleEmpowerState ////
     fsm.AddState(new UseEarthEnhance(fsm, this));
     fsm.AddState(new SummonBoulderShield(fsm, this));
     
     //// StraightEmpowerState ////
     fsm.AddState(new UseSpikeRing(fsm, this));

     //// Use AOE skills
     fsm.AddState(new UseGraspingEarth(fsm, this));

     //// sub env skills
     fsm.AddState(new UseEarthJump(fsm, this));
     fsm.AddState(new UseShieldCharge(fsm, this));
     fsm.AddState(new UseEarthDrill(fsm, this));
     fsm.AddState(new UseChessPiece(fsm, this));
     fsm.AddState(new UseShatterStone(fsm, this));
     fsm.AddState(new UseEarthRebound(fsm, this));

     //// main env skill
     fsm.AddState(new UseVineJump(fsm, this));
     
     // shoot states //
     fsm.AddState(new UseHammerThrow(fsm, this));
     fsm.AddState(new UseEarthBoomerang(fsm, this));
     fsm.AddState(new UseWhirlingAxe(fsm, this));
     fsm.AddState(new UseThrowBoulder(fsm, this));
     fsm.AddState(new UsePoisonBolas(fsm, this));
     fsm.AddState(new UseExplodingBoulder(fsm, this));

     // channeling states //
     fsm.AddState(new UseEarthCascade(fsm, this));
     fsm.AddState(new UseDrillFan(fsm, this));
     fsm.AddState(new UseEarthWheel(fsm, this));

     // simulator states //
     fsm.AddState(new UseDragonStomp(fsm, this));
     fsm.AddState(new SummonChurningEarth(fsm, this));
     fsm.AddState(new UseEarthAxe(fsm, this));
     fsm.AddState(new UseVineWave(fsm, this));
     fsm.AddState(new UsePlantBarrage(fsm, this));
     fsm.AddState(new UseEarthSeekers(fsm, this));

     // follow states //
     fsm.AddState(new UseEarthMinion(fsm, this));
     fsm.AddState(new UseEarthWard(fsm, this));




     //// Basic attacks ////
     fsm.AddState(new ShockTouchBasic(fsm, this));
     fsm.AddState(new UseLightningFistBasic(fsm, this));
     fsm.AddState(new BoltRailBasic(fsm, this));
     fsm.AddState(new ThunderOrbBasic(fsm, this));

     //// Dash ////
     fsm.AddState(new ThunderDash(fsm, this));
     fsm.AddState(new LightningShadowDash(fsm, this));
     fsm.AddState(new LightningDashState(fsm, this));
     fsm.AddState(new ChainedDash(fsm, this));

     //// NormalEmpowerState ////
     fsm.AddState(new UseElectricAura(fsm, this));

     //// CircleEmpowerState ////
     fsm.AddState(new UseMagSphere(fsm, this));

     //// StraightEmpowerState ////
     fsm.AddState(new UseShockNova(fsm, this));

     //// Use AOE skills
     fsm.AddState(new UseVoltSplinter(fsm, this));
     fsm.AddState(new UseThunderDrop(fsm, this));
     fsm.AddState(new UsePiercingShock(fsm, this));

     //// sub env skills
     fsm.AddState(new TeleStrikeState(fsm, this));
     fsm.AddState(new UseLightningFist(fsm, this));
     fsm.AddState(new UseLightningSword(fsm, this));
     fsm.AddState(new UseShockWhip(fsm, this));

     //// main env skill
     fsm.AddState(new UseLightningShuriken(fsm, this));

     //// summon skill
     fsm.AddState(new UseLightningXStrike(fsm, this));

     // shoot states //
     fsm.AddState(new UseCurrentBurst(fsm, this));
     fsm.AddState(new UseShockSpear(fsm, this));
     fsm.AddState(new UseShockBoomerang(fsm, this));
     fsm.AddState(new UseShockDragon(fsm, this));

     // simulator states //
     fsm.AddState(new ShootBallLightningState(fsm, this));
     fsm.AddState(new UseShockVolley(fsm, this));
     fsm.AddState(new ShootBoltClaymore(fsm, this));
     fsm.AddState(new UseThunderFan(fsm, this));
     fsm.AddState(new SummonThunderWaveState(fsm, this));

     // channeling states //
     fsm.AddState(new UseShockLace(fsm, this));
     fsm.AddState(new UseIonSpike(fsm, this));

     // choice states //
     fsm.AddState(new UseShockLine(fsm, this));
     fsm.AddState(new UseThunderAnchor(fsm, this));

     // follow states //
     fsm.AddState(new UseThunderSeekers(fsm, this));
     fsm.AddState(new UseLightningMinion(fsm, this));
     fsm.AddState(new UseLightningWard(fsm, this));




     //// Basic attacks ////
     fsm.AddState(new IceDaggerBasic(fsm, this));
     fsm.AddState(new AquaCrestBasic(fsm, this));
     fsm.AddState(new UseIceChargeSwordBasic(fsm, this));
     fsm.AddState(new WaterArcBasic(fsm, this));

     //// Dash ////
     fsm.AddState(new WaterDash(fsm, this));
     fsm.AddState(new IceDashState(fsm, this));
     fsm.AddState(new BubbleDash(fsm, this));
     fsm.AddState(new FrostWingDash(fsm, this));

     //// NormalEmpowerState ////
     fsm.AddState(new UseAquaCooling(fsm, this));

     //// CircleEmpowerState ////
     fsm.AddState(new UseFrostBlock(fsm, this));

     //// StraightEmpowerState ////
     fsm.AddState(new CircleStrikeState(fsm, this));

     //// Use AOE skills
     fsm.AddState(new SummonSwordStorm(fsm, this));

     //// sub env skills
     fsm.AddState(new UseIceChakram(fsm, this));
     fsm.AddState(new UseWhirlpool(fsm, this));
     fsm.AddState(new UseWaterSlam(fsm, this));
     fsm.AddState(new UseFrostSurf(fsm, this));
     fsm.AddState(new UseAquaBlitz(fsm, this));
     fsm.AddState(new UseFrostSwing(fsm, this));

     //// main env skill
     fsm.AddState(new FreezingLungeState(fsm, this));

     // shoot states //
     fsm.AddState(new UseCreepingTendril(fsm, this));
     fsm.AddState(new UseWaterBlast(fsm, this));
     fsm.AddState(new UseIceBoomerang(fsm, this));
     fsm.AddState(new UseAquaPrison(fsm, this));
     fsm.AddState(new UseWaterBounce(fsm, this));
     fsm.AddState(new ThrowIceLance(fsm, this));

     // simulator states //
     fsm.AddState(new UseWaterBall(fsm, this));
     fsm.AddState(new SummonBubbleBarrageState(fsm, this));
     fsm.AddState(new UseFrostFan(fsm, this));
     fsm.AddState(new SummonIceWaveState(fsm, this));
     fsm.AddState(new SummonBlizzardState(fsm, this));

     // channel states //
     fsm.AddState(new UseAquaBeam(fsm, this));
     fsm.AddState(new SummonShark(fsm, this));
     fsm.AddState(new UseAquaDragon(fsm, this));

     // summon skills
     fsm.AddState(new SummonIceSeekersState(fsm, this));

     // follow states //
     fsm.AddState(new UseWaterMinion(fsm, this));
     fsm.AddState(new UseWaterWard(fsm, this));




     //// Basic attacks ////
     fsm.AddState(new UseChaosScytheBasic(fsm, this));
     fsm.AddState(new UseChaosBasic(fsm, this));
     fsm.AddState(new UsePhantomRoguesBasic(fsm, this));

     //// Dash ////
     fsm.AddState(new ChaosDashState(fsm, this));
     fsm.AddState(new ChaosCloneDash(fsm, this));
     fsm.AddState(new PhantomMageDash(fsm, this));

     //// NormalEmpowerState ////
     fsm.AddState(new UseChaosWeapons(fsm, this));

     //// CircleEmpowerState ////
     fsm.AddState(new UseVoidShift(fsm, this));

     //// StraightEmpowerState ////
     fsm.AddState(new UseChaosDrop(fsm, this));

     //// Use AOE skills
     fsm.AddState(new UseChaosLunge(fsm, this));

     //// sub env skills
     fsm.AddState(new UseMortalCoil(fsm, this));
     fsm.AddState(new UseChaosBall(fsm, this));
     fsm.AddState(new UseChaosBeam(fsm, this));
     fsm.AddState(new UseChaosSwordSummon(fsm, this));
     fsm.AddState(new UseChaosSwordStorm(fsm, this));
     fsm.AddState(new UseChaosCluster(fsm, this));

     //// main env skill
     fsm.AddState(new UsePhantomKnights(fsm, this));

     //// summon skill
     fsm.AddState(new UsePhantomLancers(fsm, this));

     // shoot states //
     fsm.AddState(new UsePhantomArchers(fsm, this));
     fsm.AddState(new UsePhantomSummoners(fsm, this));

     // simulator states //
     fsm.AddState(new UseDragonGrade(fsm, this));

     // follow states //
     fsm.AddState(new UseChaosMinion(fsm, this));
     fsm.AddState(new UseChaosWard(fsm, this));

     // utility states //
     fsm.AddState(new UseChaosEraser(fsm, this));




     // Runs only after every state has been added, so all skill states exist by the time skill
     // data is pulled.
     GameDataManager.gameData.PullSkillData();

      // The machine is entered only once registration and the data pull are done, so the first
      // state change happens on a fully built machine.
      fsm.ChangeState("Idle", false);
   }

   // assigns the associated player number accordingly 
   public void AssignPlayerID(int newPlayerID = -1)
   {
      // The shared slot array is created on first use, sized to GameController.maxPlayerCount, so
      // the first player to register allocates it for everyone.
      if (GameController.playerScripts == null)
      {
         GameController.playerScripts = new Player[GameController.maxPlayerCount];
      }

      // assign if new player ID is not default value
      if (newPlayerID != -1)
      {
         // An explicit ID writes straight into that slot, replacing whatever was registered there.
         // It must lie in 0 to maxPlayerCount - 1 to index the array.
         playerID = newPlayerID;

         GameController.playerScripts[playerID] = this;
         SetPlayerSortOffset(playerID);

         return;
      }

      // find a unique player ID
      for (int i = 0; i < GameController.playerScripts.Length; i++)
      {
         // With no explicit ID, the player takes the first empty slot. For example, slots [P,
         // null] give playerID 1 and a sort offset of -1. If every slot is filled, playerID keeps
         // its old value and the player is not stored anywhere.
         if (GameController.playerScripts[i] == null)
         {
            playerID = i;
            GameController.playerScripts[i] = this;
            SetPlayerSortOffset(playerID);

            break;
         }
      }
   }

   /// <summary>
   /// Rebuilds GameController.activePlayers as a compact, ordered list of the registered players
   /// whose gameObject is still present. It needs playerScripts to hold at least two entries and
   /// activePlayers to be non-null.
   /// </summary>
   public static void UpdateActivePlayers()
   {
      // Only slots 0 and 1 are counted, so at most two players can become active however large
      // playerScripts is.
      int activePlayerCount = 0;

      // player 1
      if (GameController.playerScripts[0] != null
      && GameController.playerScripts[0].gameObject != null)
      {
         activePlayerCount++;
      }

      // player 2
      if (GameController.playerScripts[1] != null
      && GameController.playerScripts[1].gameObject != null)
      {
         activePlayerCount++;
      }

      // The array is reallocated only when the count changes. With the same count, the existing
      // array is overwritten in place and any holder of the old reference sees the new contents.
      if (GameController.activePlayers.Length != activePlayerCount)
      {
         GameController.activePlayers = new Player[activePlayerCount];
      }

      // The fill walks slots in index order and stops once activePlayerCount entries are written.
      // For example, slot 0 empty and slot 1 filled gives a count of 1, and that player goes into
      // activePlayers[0].
      int curCount = 0;
      for (int i = 0; i < GameController.playerScripts.Length; i++)
      {
         if (curCount >= activePlayerCount)
         {
            break;
         }

         if (GameController.playerScripts[i] != null
         && GameController.playerScripts[i].gameObject != null)
         {
            GameController.activePlayers[curCount] = GameController.playerScripts[i];
            curCount++;
         }
      }
   }

   public void SetPlayerSortOffset(int playerID)
   {
      // Every player after the first gets a -1 vertical sort offset. For ID 0 the offset is left
      // as it was rather than reset.
      if (playerID > 0)
      {
         spriteSorter.yLayerOffset = -1;
      }
   }

   // determines player input direction //
   public static FacingDirection GetInputDirection(ChaosInputDevice inputDev)
   {
      // Cardinal-only snapping always yields (±1,0), (0,±1) or zero, so the exact float
      // comparisons below are reliable. For example, stick (0.3, 0.8) snaps to (0,1) and returns
      // Up. Zero input falls through every check to Neutral.
      Vector2 moveVec = GetDirectionalVector(inputDev, true);

      // Equal magnitudes such as (0.5, 0.5) go through the horizontal branch in
      // GetDirectionalVector, so ties resolve to Left or Right, never Up or Down.
      if (moveVec.x == 1f)
      {
         return FacingDirection.Right;
      }
      else if (moveVec.x == -1f)
      {
         return FacingDirection.Left;
      }
      else if (moveVec.y == 1f)
      {
         return FacingDirection.Up;
      }
      else if (moveVec.y == -1f)
      {
         return FacingDirection.Down;
      }
      
      return FacingDirection.Neutral;
   }

   /// <summary>
   /// Snaps the device's move vector to one of eight directions, or to four when
   /// cardinalDirectionsOnly is true, and returns it normalized. Diagonal results therefore have
   /// length 1, for example (0.707, 0.707) rather than (1, 1).
   /// </summary>
   public static Vector2 GetDirectionalVector(ChaosInputDevice inputDev, bool cardinalDirectionsOnly = false)
   {
      // A zero vector passes through every branch unchanged and comes back as zero, because
      // normalizing a zero Vector2 gives zero.
      Vector2 moveVec = inputDev.GetMoveVector();

      // diagonal directions
      if (Mathf.Abs(Mathf.Abs(moveVec.x) - Mathf.Abs(moveVec.y)) <= diagonalInputDiffRange
         && !cardinalDirectionsOnly)
      {
         // right
         if (moveVec.x > 0f)
         {
            // Input counts as diagonal when |x| and |y| differ by no more than
            // diagonalInputDiffRange. If one axis is exactly zero, for example (0.05, 0) when that
            // gap is within range, neither inner case matches, and the raw vector is only
            // normalized, here to (1, 0).
            if (moveVec.y > 0f)
            {
               moveVec = new Vector2(1f, 1f);
            }
            else if (moveVec.y < 0f)
            {
               moveVec = new Vector2(1f, -1f);
            }
         }
         else if (moveVec.x < 0f)
         {
            if (moveVec.y > 0f)
            {
               moveVec = new Vector2(-1f, 1f);
            }
            else if (moveVec.y < 0f)
            {
               moveVec = new Vector2(-1f, -1f);
            }
         }
      }
      // vertical only
      else if (Mathf.Abs(moveVec.x) < Mathf.Abs(moveVec.y))
      {
         // Reached when y dominates, or when diagonals are disallowed and |y| is larger. Stick
         // (0.2, -0.9) becomes (0, -1).
         if (moveVec.y > 0f)
         {
            moveVec = new Vector2(0f, 1f);
         }
         else if (moveVec.y < 0f)
         {
            moveVec = new Vector2(0f, -1f);
         }
      }
      // horizontal only
      else
      {
         // Covers x dominating and, with cardinalDirectionsOnly, exact ties. Stick (-0.7, 0.7) in
         // cardinal mode becomes (-1, 0).
         if (moveVec.x > 0f)
         {
            moveVec = new Vector2(1f, 0f);
         }
         else if (moveVec.x < 0f)
         {
            moveVec = new Vector2(-1f, 0f);
         }
      }

      // Snapped vectors are already axis-aligned or diagonal, so normalizing only changes diagonal
      // lengths or the raw vectors that were left unsnapped.
      return moveVec.normalized;
   }

   // enables player visual
   public void Show()
   {
      // Re-enables everything Hide turns off, except the overdrive aura and trail, which come back
      // only when the bar is full.
      lowerHUD.SetEquipMenuAllowed(true);

      spriteRenderer.enabled = true;
      shadowSprite.enabled = true;

      hud.gameObject.SetActive(true);
      hud.ToggleBars(true);

      playerLight.enabled = true;

      playerMarker.Activate();
      // This is an exact equality on the float progress, so the aura returns only when
      // OverdriveProgress was set to exactly overdriveMaxValue.
      if (OverdriveProgress == overdriveMaxValue)
      {
         overdriveEffects.ToggleAura(true);
         spriteTrail.Toggle(true);
      }

      // Subscribers run after all visuals are back on, so they see the player fully shown.
      if (playerShowEventHandlers != null)
      {
         playerShowEventHandlers(this);
      }
   }

   // disables player visual
   public void Hide()
   {
      // Hide also blocks the equip menu and turns off the overdrive visuals unconditionally. A
      // following Show restores them only if overdrive is still full.
      lowerHUD.SetEquipMenuAllowed(false);
      
      spriteRenderer.enabled = false;
      shadowSprite.enabled = false;

      hud.gameObject.SetActive(false);
      hud.ToggleBars(false);

      playerLight.enabled = false;

      playerMarker.Disable();
      overdriveEffects.ToggleAura(false);
      spriteTrail.Toggle(false);

      if (playerHideEventHandlers != null)
      {
         playerHideEventHandlers(this);
      }
   }

   /// <summary>
   /// Brings the player back to a playable state. It shows the player, optionally returns to the
   /// default state and to myOrigin, sets health, optionally clears overdrive, and resets
   /// cooldowns. Each flag switches one part independently, so a caller can, for instance, revive
   /// in place by passing originPosition false.
   /// </summary>
   public void ResetPlayer(bool originPosition = true, 
         bool fullyRestoreHealth = false, bool resetState = true, bool resetOverdrive = true,
         float restoreHealthPercentage = 0f)
   {
      // Show runs before overdrive is cleared, so its aura check sees the old progress value.
      // ToggleOverdriveEffects(false) further down then runs when resetOverdrive is true.
      Show();
      deathMenu.SetActive(false);

      if (resetState)
      {
         // The state is changed by the stored default name, so it follows whatever
         // defaultStateName was set to in InitFSM.
         fsm.ChangeState(fsm.defaultStateName, false);
      }

      if (originPosition)
      {
         // The checkpoint is moved too, so a later RequestTeleportMoveToLocation fallback lands at
         // the origin rather than at an old checkpoint.
         transform.position = myOrigin;
         lastCheckpoint = myOrigin;
      }

      movement.EndMovement();

      // health restoration
      if (fullyRestoreHealth)
      {
         // A full restore sets current health to the modified maximum, so buffs to the maximum are
         // included.
         health.healthStat.CurrentValue = health.healthStat.ModifiedValue;
      }
      else // restore health by percentage of total health
      {
         // The percentage is clamped to 0..1. At the default 0, health is left untouched rather
         // than set to zero.
         restoreHealthPercentage = Mathf.Clamp01(restoreHealthPercentage);
         if (restoreHealthPercentage > 0f)
         {
            // This sets rather than adds and rounds up. For example, a maximum of 75 at 0.5 gives
            // ceil(37.5) = 38. A player already above 38 would be lowered to 38.
            health.healthStat.CurrentValue = Mathf.CeilToInt(health.healthStat.ModifiedValue * restoreHealthPercentage);
         }
      }

      // overdrive
      if (resetOverdrive)
      {
         OverdriveProgress = 0f;
         ToggleOverdriveEffects(false);
      }

      // Re-enables the hurt box, so the player can take hits again after a reset.
      hurtBoxObj.SetActive(true);

      // misc.
      if (overheadPrompt != null)
      {
         overheadPrompt.HidePrompt();
      }
      
      // Cooldowns are reset and the player re-registered on every reset, whatever flags are
      // passed.
      cooldownManager.ResetCooldowns();
      RegisterPlayer();

      floorContact.SetActive(true);
   }

   /// <summary>
   /// Clears all skill cooldowns. When showCooldownPing is true, it also flashes the hourglass icon
   /// on the HUD.
   /// </summary>
   public void ResetPlayerCooldowns(bool showCooldownPing = false)
   {
      cooldownManager.ResetCooldowns();

      if (showCooldownPing)
      {
         hud.MiscPing("HourglassUI");
      }
   }

   /// <summary>
   /// Updates facingDirection from cardinal stick input and returns the raw result. Neutral input
   /// leaves both facingDirection and isFacingRight unchanged but is still returned, so callers can
   /// tell there was no input.
   /// </summary>
   public FacingDirection SetFacingDirectionBasedOnInput()
   {
      var facingThisFrameBasedOnInput = GetInputDirection(inputDevice);
      if (facingThisFrameBasedOnInput != FacingDirection.Neutral)
      {
        facingDirection = facingThisFrameBasedOnInput;

        // update the facing right variable based on input frame
        if (facingThisFrameBasedOnInput == FacingDirection.Left)
        {
          // Only Left clears isFacingRight. Right, Up and Down all set it to true, so pressing Up
          // after facing left makes the player face right.
          isFacingRight = false;
        }
        else
        {
          isFacingRight = true;
        }
      }

      // The return value is this frame's input, not the possibly unchanged facingDirection field.
      return facingThisFrameBasedOnInput;
   }

   /// <summary>
   /// Keeps the HUD's active state in step with this component's enabled state. This can reactivate
   /// a HUD that Hide had deactivated.
   /// </summary>
   private void OnEnable()
   {
      if (hud != null 
      && !hud.gameObject.activeSelf)
      {
         hud.gameObject.SetActive(true);
      }
   }

   /// <summary>
   /// Mirrors OnEnable. The null check covers the case where the HUD reference is not set.
   /// </summary>
   private void OnDisable()
   {
      if (hud != null 
      && hud.gameObject.activeSelf)
      {
         hud.gameObject.SetActive(false);
      }
   }

   // on destroy //
   private void OnDestroy()
   {
      // The lower HUD and the separate player object under playerObjTrans are cleaned up here,
      // because they are not removed with this component.
      if (lowerHUD != null)
      {
         lowerHUD.Release();
      }

      if (playerObjTrans != null
         && playerObjTrans.gameObject != null)
      {
         GameObject.Destroy(playerObjTrans.gameObject);
      }

      // The slot is cleared before UpdateActivePlayers runs. The destroyed object may still count
      // as present during OnDestroy, so clearing the slot is what keeps this player out of
      // activePlayers.
      GameController.playerScripts[playerID] = null;
      GameController.players.Remove(gameObject);
      UpdateActivePlayers();

      // Unsubscribing stops the stat object from calling back into a destroyed player.
      healthRegenStat.statChangedEventHandlers -= OnRegenStatChanged;
      inventory.ClearInventory();

      // reset empowered states
      foreach (Player.SkillState skillState in skillsDict.Values)
      {
         // Empowerment is turned off for every skill state in skillsDict using the default
         // modifier, so no empowered flag or modifier outlives this player.
         skillState.SetEmpowered(false, EmpowerStatMods.DefaultEmpowerMod);
      }

      // Subscribers are notified last, after the player has been removed from every shared list.
      if (playerDestroyEventHandlers != null)
      {
         playerDestroyEventHandlers(this);
      }
   }

   /// <summary>
   /// Counts each kill in the end-of-run Enemies stat, one per call, before notifying kill
   /// listeners.
   /// </summary>
   public void OnEnemyKill(Entity givenEntity)
   {
      stats.ModifyValue(PlayerEndStats.Stat.Enemies, 1);

      if (enemyKillEventHandlers != null)
      {
         enemyKillEventHandlers(givenEntity);
      }
   }

   /// <summary>
   /// A separate kill notification that also carries the AttackInfo. It does not touch the Enemies
   /// stat, so a kill reported through both methods is still counted once.
   /// </summary>
   public void OnEnemyKillAbs(Entity givenEntity, AttackInfo givenInfo)
   {
      if (absEnemyKillEventHandlers != null)
      {
         absEnemyKillEventHandlers(givenEntity, givenInfo);
      }
   }

   // spawns player based on data
   public static Player Spawn(ChaosInputDevice newInputDev)
   {
      // The prefab must carry a Player component at its root, or GetComponent returns null and the
      // next line throws.
      var player = GameObject.Instantiate(PlayerPrefab).GetComponent<Player>();

      player.inputDevice = newInputDev;

      // The device is linked back to the player only when one is given. A null device is still
      // stored, which makes GetInputVector return zero.
      if (newInputDev != null)
      {
         newInputDev.player = player;
      }

      // set player position
      GameObject spawnPoint = GameObject.Find("PlayerSpawnArea");
      // When no object named PlayerSpawnArea exists in the scene, the player spawns at the world
      // origin.
      player.transform.position = spawnPoint == null ? Vector3.zero : spawnPoint.transform.position;
      // Recorded as the origin that ResetPlayer returns to when originPosition is true.
      player.myOrigin = player.transform.position;

      if (playerSpawnEventHandlers != null)
      {
         playerSpawnEventHandlers(player);
      }

      return player;
   }

   /// <summary>
   /// Takes a portal from the pool and plays it at spawnPos in the ally color. TeleportToArea calls
   /// this with the default scale and camera shake.
   /// </summary>
   public static void SpawnAllyPortal(Vector3 spawnPos, float scale = 1f, bool shakeCamera = true)
   {
      var portalItem = PoolManager.GetPoolItem<SpawnPortal>();
      portalItem.Spawn(spawnPos, SpawnPortal.allyColor, scale, shakeCamera);
   }

   // * teleport helper methods

   // teleport to another player
   public bool TeleportToPartner(int partnerID = -1, bool showSpawnPortal = true, bool excludeOrigin = false)
   {
      // Teleporting is refused while the current state name contains "Dead". With no fsm, the
      // check is skipped and teleporting goes ahead.
      if (fsm != null 
      && fsm.currentStateName.Contains("Dead"))
      {
         return false;
      }

      // With partnerID -1, the first active player other than this one is chosen. With an explicit
      // ID, the player with that ID is chosen, which can be this player itself.
      foreach (Player player in GameController.activePlayers)
      {
         // other player
         if ((partnerID == -1 && player.playerID != playerID)
         || partnerID == player.playerID)
         {
            return TeleportToArea(player.transform.position, showSpawnPortal, excludeOrigin);
         }
      }

      return false;
   }

   // teleport to location
   public bool TeleportToArea(Vector2 teleLoc, bool showSpawnPortal = true, bool randomize = true, bool excludeOrigin = false)
   {
      // The destination comes from GetAvailableNearbyLocation rather than teleLoc itself.
      Vector2 newLoc = GetAvailableNearbyLocation(teleLoc, excludeOrigin, randomize);
      // A result of exactly (0,0) is treated as no location found, so the world origin can never
      // be a teleport target here.
      if (newLoc != Vector2.zero)
      {
         if (showSpawnPortal)
         {
            SpawnAllyPortal(newLoc);
         }

         transform.position = newLoc;
         // The position is set directly and reqTeleLocation is recorded, but no state change
         // happens, unlike RequestTeleportMoveToLocation.
         reqTeleLocation = newLoc;

         return true;
      }

      return false;
   }

   /// <summary>
   /// Routes a teleport through the TeleToLoc state instead of moving the transform directly. It is
   /// ignored when there is no fsm or the player is in a state whose name contains "Dead".
   /// </summary>
   public void RequestTeleportMoveToLocation(Vector2 givenLocation, bool useCheck = false)
   {
      if (fsm == null || fsm.currentStateName.Contains("Dead"))
      {
         return;
      }

      if (useCheck)
      {
         // With useCheck, a location whose 0.25-radius circle overlaps anything on
         // ChaosCollisions.layerAll is replaced by lastCheckpoint.
         if (!Globals.IsCircleClear(givenLocation, 0.25f, ChaosCollisions.layerAll))
         {
            givenLocation = lastCheckpoint;
         }
      }

      // The target is stored before the state change, so it is already in place when TeleToLoc is
      // entered.
      reqTeleLocation = givenLocation;
      // The second argument is true here, while InitFSM and ResetPlayer pass false.
      fsm.ChangeState("TeleToLoc", true);
   }

   /// <summary>
   /// Switches the floor-contact object between two named layers. True uses AllyFloorContact, and
   /// false uses the layer whose name says it ignores enemy and ally floor contact.
   /// </summary>
   public void ToggleEnemyFloorCollisions(bool status = true)
   {
      floorContact.layer = LayerMask.NameToLayer(status ? "AllyFloorContact" : "IgnoreEnemyAllyFloorContact");
   }

   public Vector2 GetInputVector(bool faceInputVector = true, bool useAimVector = true, bool ignoreZero = true)
   {
      // Without an input device, the method returns zero before applying ignoreZero or turning the
      // player.
      if (inputDevice == null)
      {
         return Vector2.zero;
      }

      // Picks the aim stick or the move stick. The result is kept in tempInputVec and returned as
      // a Vector2 copy.
      tempInputVec = useAimVector ? inputDevice.GetAimVector() : inputDevice.GetMoveVector();
      if (tempInputVec == Vector2.zero)
      {
         // With no input and ignoreZero set, the current facingDirection is returned as a vector.
         // With ignoreZero false, the zero vector is returned as is.
         if (ignoreZero)
         {
            tempInputVec = GetFacingDirectionVector(facingDirection);
         }
      }
      else if (faceInputVector)
      {
         // Nonzero input turns the player toward a point one input vector away from its current
         // position.
         FaceTarget(tempInputVec + (Vector2)transform.position, 4, false);
      }

      return tempInputVec;
   }

   /// <summary>
   /// Maps a collider to its Player only when the collider object is named AllyFloorContact and
   /// tagged Player. The Player is read from the collider's parent. Any other collider gives null.
   /// </summary>
   public static Player CheckForPlayer(Collider2D col)
   {
      return col.gameObject.name == "AllyFloorContact"
      && col.gameObject.tag == "Player" ?
         col.transform.parent.GetComponent<Player>() : null;
   }

   /// <summary>
   /// Raises each registered player's survival-room handler with the checkpoint position, skipping
   /// empty slots.
   /// </summary>
   public static void OnSurvivalRoomEnter(Vector3 checkPointPosition)
   {
      foreach (var player in GameController.playerScripts)
      {
         if (player == null)
         {
            continue;
         }

         if (player.onSurvivalRoomEnterHandlers != null)
         {
            player.onSurvivalRoomEnterHandlers(checkPointPosition);
         }
      }
   }

   /// <summary>
   /// Holds the skill state currently being visited by ModifySkills. The mod overload clears it
   /// afterwards, while the callback overload leaves it on the last state visited.
   /// </summary>
   public static Player.SkillState modifiedSkillState = null;
   
   /// <summary>
   /// Adds givenMod to, or removes it from, the field named by statFieldStr in every skill state
   /// that passes ApplyCondition. A null condition selects all skill states.
   /// </summary>
   public static void ModifySkills(NumVarStatMod givenMod, Player givenPlayer, string statFieldStr,
      Player.SkillApplyCondition ApplyCondition = null, bool addMod = true)
   {
      // A null mod or null player makes the call a no-op.
      if (givenMod == null || givenPlayer == null)
      {
         return;
      }

      if (addMod)
      {
         // Skill states are visited from last to first, and null entries are skipped.
         for (int i = givenPlayer.skillStates.Length - 1; i > -1; i--)
         {
            modifiedSkillState = givenPlayer.skillStates[i];
            if (modifiedSkillState != null)
            {
               if (ApplyCondition == null || ApplyCondition(modifiedSkillState))
               {
                  modifiedSkillState.skillData.AddMod(statFieldStr, givenMod);
               }
            }
         }
      }
      else // remove
      {
         for (int i = givenPlayer.skillStates.Length - 1; i > -1; i--)
         {
            modifiedSkillState = givenPlayer.skillStates[i];
            if (modifiedSkillState != null)
            {
               if (ApplyCondition == null || ApplyCondition(modifiedSkillState))
               {
                  // Removal is matched by the mod's ID, so the same mod object, or one with the
                  // same ID, has to be passed in to undo an add.
                  modifiedSkillState.skillData.RemoveMod(statFieldStr, givenMod.ID);
               }
            }
         }
      }

      // Cleared so the static field does not keep a skill state from this player after the call.
      modifiedSkillState = null;
   }

   /// <summary>
   /// Calls ApplyResult with givenStatus on every skill state that passes ApplyCondition, visiting
   /// them from last to first. Without an ApplyResult, nothing happens.
   /// </summary>
   public static void ModifySkills(
      Player givenPlayer, Player.SkillApplyCondition ApplyCondition = null, 
      Player.SkillApplyResult ApplyResult = null, bool givenStatus = true)
   {
      if (givenPlayer == null || ApplyResult == null)
      {
         return;
      }

      for (int i = givenPlayer.skillStates.Length - 1; i > -1; i--)
      {
         modifiedSkillState = givenPlayer.skillStates[i];
         if (ApplyCondition == null || ApplyCondition(modifiedSkillState))
         {
            ApplyResult(modifiedSkillState, givenStatus);
         }
      }
   }

   // overrides
   public override void RecordTilePos()
   {
      // The base tile recording runs first, so the stuck check below reads up-to-date lastTileRow
      // and lastTileCol.
      base.RecordTilePos();

      // The wall check is skipped outside tier scenes and during loading screens.
      if (!NextLevelLoader.InTierScene() 
      || LoadingScreen.loading)
      {
         return;
      }

      // The check runs only when stuckInWallTimer is idle. Starting the timer here suppresses
      // further checks until it stops running.
      if (stuckInWallTimer.IsRunning)
      {
         return;
      }

      // check frequency
      stuckInWallTimer.IsRunning = true;
      // When the player's recorded tile counts as solid, the player is moved to the nearest floor.
      if (IsStuckInWall())
      {
         TeleportToNearestFloor();
      }
   }

   /// <summary>
   /// Reports whether the player's last recorded tile is one it should not stand on. Without a tile
   /// grid, the answer is always false.
   /// </summary>
   public bool IsStuckInWall()
   {
      if (Entity.worldTileGrid == null)
      {
         return false;
      }

      // The player counts as stuck only when not airborne, and either the tile indices are out of
      // range or the tile exists with Wall, Impassable or Blocked terrain. Blocked counts with or
      // without an overlay. A null tile inside the grid does not count as stuck.
      if (!Entity.worldTileGrid.IsValidTile(lastTileRow, lastTileCol)
      || (Entity.worldTileGrid[lastTileRow, lastTileCol] != null
      && ((Entity.worldTileGrid[lastTileRow, lastTileCol].overlay != Tile.OverlayType.None
        && Entity.worldTileGrid[lastTileRow, lastTileCol].terrain == Tile.TerrainType.Blocked)
       || Entity.worldTileGrid[lastTileRow, lastTileCol].terrain == Tile.TerrainType.Wall
       || Entity.worldTileGrid[lastTileRow, lastTileCol].terrain == Tile.TerrainType.Impassable
       || Entity.worldTileGrid[lastTileRow, lastTileCol].terrain == Tile.TerrainType.Blocked))
      && !airborneStat.CurrentValue)
      {
         return true;
      }

      return false;
   }
}
