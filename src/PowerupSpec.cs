/*
 * Data asset giving one powerup's type, shown name, tint and effect length.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PowerupSpecs/PowerupSpec")]
public class PowerupSpec : ScriptableObject
{
    public PowerupType type;
    public string displayName;
    public Color color;
    public float duration;
}
