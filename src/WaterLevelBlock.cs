/*
 * A marker tile type; the generator checks for it to decide where cascades go.
 */
using UnityEngine;

public class WaterLevelBlock : LevelBlock {

}
