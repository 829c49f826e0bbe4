/*
 * Prepares the battle screen before play. The panels are hidden and the down panel gets a
 * screen-dependent height, then a coroutine waits for the rendered frame, copies it into
 * fogTexture and widens fogRoot to the screen's aspect ratio. Only then does InitAll show the GUI,
 * send ReadyToBattleRequest to the arena server and switch to PlayingBattle.
 */
using System.Collections;
using Core.Game.Network;
using Core.Game.Network.Arena.Requests;
using Core.Game.Network.Common;
using Scripts.Common.Data;
using Scripts.Common.Helpers;
using Scripts.CoreUnity.PatternRealizations.StateMachine;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Scenes.Battle.States
{
    public class InitState : BaseStateMachineState
    {
        [Adic.Inject("ArenaServer")]
        INetworkManager arenaServer;

        [SerializeField]
        Transform gameFieldTr;

        [SerializeField]
        GameObject upPanel;

        [SerializeField]
        RectTransform downPanel;

        [SerializeField]
        GameObject canvasGUI;

        [SerializeField]
        GameObject fowBlock;

        #region Fog Blocks
        [SerializeField]
        Texture2D fogTexture;

        [SerializeField]
        Transform fogPlane;

        [SerializeField]
        Transform fogRoot;
        #endregion

        #region IState
        public override void OnStartState(IStateMachine stateMachine, params object[] args)
        {
            base.OnStartState(stateMachine, args);

            upPanel.SetActive(false);
            downPanel.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, CommonHelper.GetValueFromScreenRatio(200, 260));
            downPanel.gameObject.SetActive(false);

            StartCoroutine(_SaveScreenToRenderTextureAndMore());
        }

        public override void OnEndState()
        {
            base.OnEndState();
        }
        #endregion

        IEnumerator _SaveScreenToRenderTextureAndMore()
        {
            // ReadPixels reads what has been drawn, so the capture waits until the frame has
            // finished rendering.
            yield return new WaitForEndOfFrame();

            // fogTexture takes the screen size so the raw bytes of the same-sized capture texture
            // can be loaded into it.
            fogTexture.Resize(Screen.width, Screen.height);

            Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
            texture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
            texture.Apply();

            fogTexture.LoadRawTextureData(texture.GetRawTextureData());
            fogTexture.Apply();
            // The temporary capture texture is destroyed once its data is copied.
            Destroy(texture);

            Vector3 fogRootScale = fogRoot.localScale;
            float iosTabletAspectRatio = 0.75f;
            float meAspectRatio = (float)Screen.width / Screen.height;
            // Scale factor relative to 0.75: a 768x1024 screen gives 1 and leaves fogRoot
            // unchanged, while 1920x1080 gives 1.777 / 0.75, about 2.37.
            float kXScale = meAspectRatio / iosTabletAspectRatio;
            fogRootScale.x *= kXScale;
            fogRoot.localScale = fogRootScale;

            InitAll();
        }

        void InitAll()
        {
            canvasGUI.SetActive(true);
            if (fowBlock != null)
            {
                fowBlock.SetActive(true);
            }
            upPanel.SetActive(true);
            downPanel.gameObject.SetActive(true);

            // Отсылаем о готовности!
            arenaServer.Send<EmptyRequestPayload>(new ReadyToBattleRequest());

            stateMachine.SetState(GeneralStates.PlayingBattle);
        }
    }
}
