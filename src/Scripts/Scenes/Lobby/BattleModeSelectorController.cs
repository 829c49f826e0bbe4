/*
 * Lets the player pick a battle mode from a list of buttons indexed by BattleMode values, saves
 * the choice in PlayerPrefs and raises OnSelectMode. OnPressedSelected opens the list and hides
 * the current-mode button. OnPressedMode closes the list, shows the chosen button's label and
 * stores the index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

namespace Scripts.Scenes.Lobby
{
	public class BattleModeSelectorController : MonoBehaviour
	{
		private const string BATTLE_MODE_KEY = "BATTLE_MODE"; 

        [SerializeField]
        Button currentSelectedModeButton;

        [SerializeField]
		Button[] buttonModes;

        public int SelectedMode;

        [SerializeField]
        public Text CurrentSelectedMode;

        /// <summary>
        /// Empty default handlers let both events be raised with no subscribers.
        /// </summary>
        public event Action OnOpenList = delegate { };
		public event Action<int> OnSelectMode = delegate { };

        void Start()
        {
			int battleMode = 0;

			if(!PlayerPrefs.HasKey(BATTLE_MODE_KEY))
			{
				// Training is the default when nothing has been saved yet.
				battleMode = (int)BattleMode.Training;
			} else {
				battleMode = PlayerPrefs.GetInt(BATTLE_MODE_KEY); 
			}

			// Reapplying the saved mode at startup also writes it back and raises OnSelectMode
			// once.
			OnPressedMode (battleMode);
        }

		public void OnPressedSelected()
		{
			OnOpenList();
			ShowButtons (true);
			currentSelectedModeButton.gameObject.SetActive (false);
		}

		public void OnPressedMode(int mode)
		{
            SelectedMode = mode;

            currentSelectedModeButton.gameObject.SetActive(true);
            ShowButtons (false);
			// mode indexes buttonModes directly, so it must be a valid button index. The label is
			// read from that button's Text even while the button is inactive.
			CurrentSelectedMode.text = buttonModes [mode].transform.GetComponentInChildren<Text> (true).text;

			PlayerPrefs.SetInt (BATTLE_MODE_KEY, SelectedMode);

			OnSelectMode (mode);
		}

		private void ShowButtons(bool show)
		{
            for (int i = 0; i < buttonModes.Length; i++)
            {
                buttonModes[i].gameObject.SetActive(show);

				// Coop, LocalPVP and LocalCoop are always greyed out and non-interactive; only the
				// remaining ones can be chosen.
				if(i == (int)BattleMode.LocalPVP || i == (int)BattleMode.Coop || i == (int)BattleMode.LocalCoop){
					buttonModes[i].transform.GetComponentInChildren<Text>(true).color = Color.gray;
					buttonModes[i].interactable = false;
				}
				else{
					buttonModes[i].interactable = true;
					buttonModes[i].transform.GetComponentInChildren<Text>(true).color = (i == SelectedMode) ? Color.white : Color.yellow;
				}
            }
        }
	}
}
