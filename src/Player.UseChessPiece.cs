/*
 * Raises four chess pieces in a row in front of the player, and the pieces then move to landing
 * points set by the facing direction. OnEnter stops movement and fixes the aim to the facing
 * direction. It then uses a linecast against walls and obstacles to find a spawn center one
 * movementUnit ahead, and sets a perpendicular step of movementUnit. ExecuteSkill centers the row
 * on that point, builds per-piece data with GetChessVars and hands it to CreateChessPiece with a
 * staggered delay.
 */
using UnityEngine;
public partial class Player : Entity
{
    public class UseChessPiece : SkillState
    {
        public static string staticID = "StalwartDefenders";
        /// <summary>
        /// Landing offsets for facing Up, by piece index; Down negates them and Left/Right turn
        /// them perpendicular.
        /// </summary>
        private static Vector2[] moveVectors = new Vector2[] {
            new Vector2(-1.5f, 3),
            new Vector2(-3, 1.5f),
            new Vector2(3, 1.5f),
            new Vector2(1.5f, 3)
        };
        private static float movementUnit = 1.5f;
        /// <summary>
        /// Spawn delay by piece index, so the pieces appear in the order 1, 3, 0, 2 at 0.0625 s
        /// steps.
        /// </summary>
        private static float[] delayTimes = new float[] {
            0.1875f,
            0.0625f,
            0.25f,
            0.125f
        };
        private static Color altColor = new Color(0.5f, 0.5f, 0.5f, 1);

        private ChessPiece currentCP;
        private Vector2 spawnCenter;
        private Vector2 perpendVec;

        public UseChessPiece(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.8f, 0.9f, 1);
        }

        public override string OnEnterAnimStr {
            get { return parent.GSlamAnimStr; }
        }

        public override void OnEnter() {
            base.OnEnter();
            parent.movement.EndMovement();
            inputVector = GetFacingDirectionVector(parent.facingDirection);
            spawnCenter = Globals.GetSafeLinecastVector(parent.transform.position, inputVector, movementUnit, ChaosCollisions.layerAllWallAndObst);
            perpendVec = Globals.GetPerpendicular(inputVector) * movementUnit;
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            // Piece i sits at spawnCenter + perpendVec * i, so moving back 1.5 steps puts the four
            // pieces at -1.5, -0.5, 0.5 and 1.5 steps from the original center. OnEnter recomputes
            // spawnCenter, so this shift applies once per entry.
            spawnCenter -= perpendVec * 1.5f;
            for(int i = 0; i < 4; i++) {
                CreateChessPiece(GetChessVars(parent.facingDirection, i), delayTimes[i]);
            }

            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 0.25f, -1, -1, parent.transform.position);
            // After the shift, spawnCenter is the first piece's position, so the sounds come from
            // that end of the row.
            SoundManager.PlayAudioWithDistance("ChessPiece", spawnCenter);
            SoundManager.PlayAudioWithDistance("RockForm", spawnCenter);
        }

        private void CreateChessPiece(ChessPieceVars givenVars, float givenDelay) {
            // When IsCircleClear returns false at the spawn point, that piece is skipped and the
            // others still spawn.
            if(Globals.IsCircleClear(givenVars.spawnVector, 0.125f, ChaosCollisions.layerAll) == false) { return; }

            currentCP = this.ChaosInst<ChessPiece>(ChessPiece.Prefab, givenVars.spawnVector);
            currentCP.landingPosition = givenVars.endVector;
            currentCP.skillCategory = parent.skillCategory;
            currentCP.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentCP.attack.knockbackOverwriteVector = inputVector;
            currentCP.startRight = givenVars.startRight;
            currentCP.endRight = givenVars.endRight;
            currentCP.spawnDelay = givenDelay;
            if(givenVars.changeColor) {
                currentCP.spriteRenderer.color = altColor;
            }
            currentCP.isEmpowered = IsEmpowered;
        }

        private ChessPieceVars GetChessVars(FacingDirection givenDir, int givenIndex) {
            ChessPieceVars newCPV = new ChessPieceVars();
            newCPV.spawnVector = spawnCenter + perpendVec * givenIndex;
            // A facing direction outside the four cases leaves this zero, so the piece lands where
            // it spawned.
            newCPV.endVector = Vector2.zero;

            switch(givenDir) {
                case FacingDirection.Up:
                    newCPV.endVector = moveVectors[givenIndex];
                    // Facing Up, pieces 0 and 1 start facing right and end facing left, and pieces
                    // 2 and 3 do the reverse; Down swaps the two halves.
                    newCPV.startRight = givenIndex < 2;
                    newCPV.endRight = !newCPV.startRight;
                    break;
                case FacingDirection.Down:
                    newCPV.endVector = -moveVectors[givenIndex];
                    newCPV.startRight = givenIndex >= 2;
                    newCPV.endRight = !newCPV.startRight;
                    break;
                case FacingDirection.Left:
                    newCPV.endVector = Globals.GetPerpendicular(moveVectors[givenIndex]);
                    newCPV.startRight = false;
                    newCPV.endRight = false;
                    break;
                case FacingDirection.Right:
                    newCPV.endVector = Globals.GetPerpendicular(moveVectors[givenIndex], false);
                    newCPV.startRight = true;
                    newCPV.endRight = true;
                    break;
            }

            // Pieces 0 and 1 get altColor, which tints the first half of the row gray.
            newCPV.changeColor = givenIndex < 2;
            // Turns the relative offset into a world point: facing Up, piece 0 lands at its spawn
            // point plus (-1.5, 3).
            newCPV.endVector += newCPV.spawnVector;
            return newCPV;
        }

        private struct ChessPieceVars {
            public Vector2 spawnVector;
            public Vector2 endVector;
            public bool startRight;
            public bool endRight;
            public bool changeColor;
        }
    }
}
