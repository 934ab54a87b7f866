// Scene 2: the training level.
using UnityEngine;

namespace Example {

    public static partial class Scenes {
        private static void BuildTraining() {
        }
    }
}
