// Scene 3: the first level after training.
using UnityEngine;

namespace Example {

    public static partial class Scenes {
        private static void BuildFirstLevel() {
        }
    }
}
