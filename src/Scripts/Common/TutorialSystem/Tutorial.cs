/*
 * Runs one tutorial state machine and keeps its step in PlayerPrefs under a single key. Start lets
 * only the first instance run, and removes it when the stored step is -1. RestoreState maps the
 * stored step to a state to enter, and SaveState writes what GetActualState reads back.
 */
using UnityEngine;

namespace Scripts.Common.TutorialSystem
{
    public class Tutorial : Scripts.CoreUnity.PatternRealizations.StateMachine.BaseStateMachine, ITutorial
    {

        private const string TUTORIAL_ACTUAL_STEP_TOKEN = "TutorialActualStepToken";

        private static Tutorial _instance = null;

        public Tutorial()
        {
        }

        protected override void Start()
        {
            // Later instances destroy their own GameObject.
            if (_instance != null)
            {
                DestroyObject(gameObject);
                return;
            }
            _instance = this;
            int idState = GetActualState();

            if (idState == -1)//was cleared
            {
                DestroyObject(gameObject);
                return;
            }
            base.Start();
        }

        public bool RestoreState()
        {
            // The initial step and step 2 enter a state and return true; steps 1 and 3 enter one
            // but return false; other values change nothing.
            int idState = GetActualState();
            if (idState == (int)SetActiveStates.STEP_0_INIT)
            {
                SetState((int)SetActiveStates.STEP_1_INIT_MENU);
                return true;
            }
            else if (idState == 1)
            {
                SetState((int)SetActiveStates.STEP_4_PRE_LEVEL);
            }
            else if (idState == 2)
            {
                SetState((int)SetActiveStates.STEP_4_PRE_LEVEL, 2);
                return true;
            }
            else if (idState == 3)
            {
                SetState((int)SetActiveStates.STEP_6_END);
            }

            return false;
        }

        public void SaveState(int stateIndex)
        {
            PlayerPrefs.SetInt(TUTORIAL_ACTUAL_STEP_TOKEN, stateIndex);
        }
        public int GetActualState()
        {
            // Without a saved key, play starts at the initial step.
            int idState = (int)SetActiveStates.STEP_0_INIT;
            if (PlayerPrefs.HasKey(TUTORIAL_ACTUAL_STEP_TOKEN))
            {
                idState = PlayerPrefs.GetInt(TUTORIAL_ACTUAL_STEP_TOKEN);
            }
            return idState;
        }
    }
}
