using UnityEngine;


// Different shuriken than the money-throwing ones used by enemies
[System.Serializable]
public enum ShurikenType {MetalShuriken, ThunderShuriken, FireShuriken};
