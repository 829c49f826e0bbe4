/*
 * Ends the battle using the result code in args[0], where 1 is a win. It stops the fog camera and
 * music, logs an analytics event, shows the results popup, disables the listed objects and plays a
 * sound. A coroutine then moves the main camera toward a win or other target over 4 seconds and, 3
 * seconds in, drops Time.timeScale to 0.3. OnGoToLobby restores the time scale to 1 before loading
 * the lobby scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Scripts.CoreUnity.PatternRealizations.StateMachine;
using System.Collections.Generic;
using Core.Game.Network;
using Adic;
using Scripts.Common.Data;
using System.Collections;
using Core.Game.Network.Arena.Requests;
using Core.Game.Network.Common;
using Scripts.Common;
using Scripts.Core.SfxHelper;
using Scripts.Scenes.Battle.GUI;

namespace Scripts.Scenes.Battle.States
{
    public class ShowResultsState : BaseStateMachineState
    {
        [Inject("ArenaServer")]
        INetworkManager arenaServer;

        [Inject]
        IBattleViewFactory battleViewFactory;

        [SerializeField]
        ResultsPopupController resultsPopup;

        [SerializeField]
        GameObject[] forDisable;

        [SerializeField]
        MusicWrapper music;

        [SerializeField]
        SoundWrapper goodSound;

        [SerializeField]
        SoundWrapper looseSound;

        [SerializeField]
        GameObject fowCamera;

        [SerializeField]
        GameObject mainCamera;

        [SerializeField]
        Transform[] posCameraForZoom;

        #region IState
        public override void OnStartState(IStateMachine stateMachine, params object[] args)
        {
            base.OnStartState(stateMachine, args);

            if (fowCamera != null)
            {
                fowCamera.SetActive(false);
            }
            music.Stop();

            // args[0] must be a boxed int, otherwise the unboxing cast throws
            // InvalidCastException.
            int win = (int)args[0];

            AnalyticsWrapper.SendEvent("game_finished", "win - " + win);

            resultsPopup.gameObject.SetActive(true);
            resultsPopup.Setup(win);

            foreach (GameObject li in forDisable)
            {
                li.SetActive(false);
            }

            // Draws (0) and losses (2) both play looseSound.
            SoundWrapper snd = (win == 1) ? goodSound : looseSound;
            snd.Play(0f);

            StartCoroutine(_FinishEffect(win));
        }

        IEnumerator _FinishEffect(int win)
        {
            // posCameraForZoom needs at least two entries: index 0 for a win, 1 for any other
            // result.
            Vector3 toPos = (win == 1) ? posCameraForZoom[0].position : posCameraForZoom[1].position;

            iTween.MoveTo(mainCamera, iTween.Hash("position", toPos, "time", 4f, "easeType", "linear"));
            yield return new WaitForSeconds(3f);
            Time.timeScale = 0.3f;
        }

        public override void OnEndState()
        {
            base.OnEndState();
        }
        #endregion

        public void OnGoToLobby()
        {
            battleViewFactory.PlaySound(BattleSound.Click);

            // Time.timeScale is global and is not reset by loading a scene, so the slowdown is
            // undone first.
            Time.timeScale = 1f;
            SceneManager.LoadScene("lobby");
        }
    }
}
