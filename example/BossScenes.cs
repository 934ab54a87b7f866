// Scenes 4 to 7: the four boss levels; scene 8: the closing scene.
using UnityEngine;

namespace Example {

    public static partial class Scenes {
        private static void BuildBossOne() {
        }
        private static void BuildBossTwo() {
        }
        private static void BuildBossThree() {
        }
        private static void BuildBossFour() {
        }
        private static void BuildClosing() {
        }
    }
}
