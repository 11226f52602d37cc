using UnityEngine;
using Chaos;
using System;

public partial class Player {
   public partial class UseElectricAura : Player.UseBuffSkill {
      public static string staticID = "UseElectricAura";

      /// <summary>
      /// Builds a three-segment lightning trail from start to end, with strikes at both ends and a
      /// burst at the end.
      /// </summary>
      private void CreateGroundShock(Vector2 givenStart, Vector2 givenEnd) {
         // Shift end by to ensure more randomly generated positions
         givenEnd += UnityEngine.Random.insideUnitCircle;

         strikeVector = (givenEnd - givenStart).normalized;
         // The perpendicular pushes the direction 0.2 units to one side, picked at random, so the
         // two inner points leave the straight line and the trail bends.
         offsetVector = (strikeVector + strikeVector.GetPerpendicular(Globals.RandBool) * 0.2f).normalized;

         // Create four locations so we can create stremas inbetwen them
         strikeArr[0] = givenStart;
         // Each inner point sits 2.25 units along the bent direction from its end, so points 0-1,
         // 1-2 and 2-3 give three streams.
         strikeArr[1] = givenStart + offsetVector * 2.25f;
         strikeArr[2] = givenEnd - offsetVector * 2.25f;
         strikeArr[3] = givenEnd;

         // strikeArr must hold at least four entries, since i + 1 reaches index 3.
         for(int i = 0; i < 3; i++) {LightningStream.Create(strikeArr[i], strikeArr[i + 1], parent.skillCategory, skillID, skillLvTwo, null);}

         // Create striquers on both points
         this.ChaosInst<LightningStrike>(LightningStrike.Prefab, givenStart);
         this.ChaosInst<LightningStrike>(LightningStrike.Prefab, givenEnd);

         LightningBurst.CreateBurst(givenEnd, parent.skillCategory, skillID, skillLvTwo);
      }
   }
}
