/*
 * On each enable, shows the faction's IconColor and spell block if the faction is enabled, or
 * IconBW with the block hidden otherwise, plus a spell count picked at random from 2 to 133.
 */
using UnityEngine;
using UnityEngine.UI;
using Adic;
using Scripts.Common.Data;

namespace Scripts.Scenes.Lobby
{
    public class FractionSpellInfo : MonoBehaviour
    {
		[Inject]
		IPlayerData playerData;

        public FractionData FractionsData;

        [SerializeField]
        Image img;

        [SerializeField]
        Text fractionSpells;

        [SerializeField]
        GameObject spellsBlock;

        void OnEnable()
        {
			this.Inject();
            
            int spells = Random.Range(2, 30 * 4 + 14);
            bool flag = FractionsData.Enable;
            spellsBlock.SetActive(flag);

            img.sprite = (flag) ? FractionsData.IconColor : FractionsData.IconBW;
            fractionSpells.text = spells.ToString();
        }
    }
}
