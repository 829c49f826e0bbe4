/*
 * Health bar for an entity. Setup must run first with a nonzero maximum; a zero maximum makes the
 * float division produce infinity or NaN. UpdateNow sets the fill to life divided by max, and the
 * bar stays visible while life has changed within the last 2 s of accumulated update time.
 */
using Core.Game.Network.Arena;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Scenes.Battle.Views {
    public class LifeViewController : MonoBehaviour {
        [SerializeField] private GameObject lifeBlock;
        [SerializeField] private Image lifeProgressImg;

        private int maxLife;

        private int prevLifeValue;
        private int curLifeValue;

        private float staticLifeTimer;

        public int Life {
            get { return curLifeValue; }
        }

        public void UpdateNow(ActorDto ent) {
            curLifeValue = ent.life;
            if (lifeProgressImg != null) {
                // For example, 20 of 100 gives 0.2, which is below 0.25, so the bar turns red.
                float f = (float) curLifeValue / (float) (maxLife);
                lifeProgressImg.fillAmount = f;

                if (f < 0.25f) {
                    lifeProgressImg.color = Color.red;
                }
                else {
                    lifeProgressImg.color = new Color(100 / 255f, 175 / 255f, 62 / 255f);
                }

                if (ent.life != prevLifeValue) {
                    staticLifeTimer = 0;
                }
                else {
                    // Adds the frame's deltaTime once per call, so the 2 s threshold depends on
                    // UpdateNow being called every frame.
                    staticLifeTimer += Time.deltaTime;
                }

                lifeBlock.SetActive(staticLifeTimer < 2);

                prevLifeValue = curLifeValue;
            }
        }

        public void Setup(int maxLife) {
            this.maxLife = maxLife;
            prevLifeValue = maxLife;
            curLifeValue = maxLife;

            // Starts at the threshold so the bar stays hidden until life first changes.
            staticLifeTimer = 2;

            if (lifeBlock != null) {
                lifeBlock.SetActive(false);
            }
        }
    }
}
