/*
 * Counts physics steps and raises fifthTick on every fifth one. Other code can read the flag
 * during that fixed step to run work at one fifth of the physics rate. The component is reached
 * through a scene instance that is found lazily.
 */
using UnityEngine;

namespace Obmelin.Client.Management
{
    public class GameManager : MonoBehaviour
    {
        private int ticks;
        private static GameManager instance;
        public bool fifthTick;

        public static GameManager Instance
        {
            get
            {
                if (!instance)
                    instance = FindObjectOfType<GameManager>();
                return instance;
            }
        }

        private void Awake()
        {
            Application.targetFrameRate = 144;
        }

        private void FixedUpdate() {
            ticks ++;
            TickManager();
        }

        private void TickManager() {
            // The flag is cleared first so it stays true for only one fixed step, for example
            // ticks 5 and 10.
            fifthTick = false;
            if (ticks % 5 == 0) {
                fifthTick = true;
            }
        }
    }
}
