// Scene 1: the comic between levels.
using UnityEngine;

namespace Example {

    public static partial class Scenes {
        private static void BuildComic(bool guiComics) {
        }
    }
}
