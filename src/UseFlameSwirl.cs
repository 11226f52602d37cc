public partial class Player
{
    public partial class UseFlameSwirl : SkillState
    {
        /// <summary>
        /// One slot per swirl, sized by ultSwirlCount. OnExit walks every slot and skips empty
        /// ones.
        /// </summary>
        FlameSwirl[] flameSwirlArray = new FlameSwirl[ultSwirlCount];
        FlameSwirl currentFS;
        int swirlStopwatchID;
        bool swirlCompleted;
        int counter;

        public UseFlameSwirl(FSM parentFSM, Player parentEnt) : base(staticID, parentFSM, parentEnt)
        {
            hasSignatureVariant = true;
            isMeleeSkill = true;
            isMovementSkill = true;
            applyStopElementStatus = true;

            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        public override void OnEnter()
        {
            BaseOnEnter();
            inputVector = GetInputVector();
            parent.movement.moveVector = inputVector;
            parent.ToggleEnemyFloorCollisions(false);

            // An interval stopwatch at swirlTime: one tick for the ultimate, two otherwise.
            swirlStopwatchID = ChaosStopwatch.Begin(0f, true, swirlTime, isUltimate ? 1 : 2);
            swirlCompleted = false;
            counter = 0;
            // Level 3 for the ultimate, 2 when empowered, 1 otherwise.
            SetSkillLevel(isUltimate ? 3 : (IsEmpowered ? 2 : 1));
        }

        public override void Update()
        {
            if (!swirlCompleted)
            {
                switch (ChaosStopwatch.CheckInterval(swirlStopwatchID))
                {
                    case StopwatchState.Running:
                        break;
                    case StopwatchState.Ready:
                        StartFlameSwirl();

                        if (counter == 0)
                        {
                            // The base execution runs only on the first swirl tick.
                            base.ExecuteSkill();
                        }
                        counter++;
                        break;
                    case StopwatchState.Done:
                        swirlCompleted = true;
                        break;
                }

                // Checked every frame while swirling, so a dash can cut the skill short.
                CancelToDash();
            }
            else
            {
                // The exit happens on the Update after Done, not in the same frame.
                ExitToSkillOrRunOrIdle();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.ToggleEnemyFloorCollisions(true);

            // Ultimate swirls are detached from followTrans and left running; other swirls are
            // ended.
            if (isUltimate)
            {
                for (int i = 0; i < ultSwirlCount; i++)
                {
                    if (flameSwirlArray[i] != null)
                    {
                        flameSwirlArray[i].followTrans = null;
                    }
                }
            }
            else
            {
                for (int i = 0; i < ultSwirlCount; i++)
                {
                    if (flameSwirlArray[i] != null)
                    {
                        flameSwirlArray[i].EndFlameSwirl();
                    }
                }
            }
        }
    }
}
