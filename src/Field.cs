using UnityEngine;

/// <summary>
/// One arena: the points players spawn at and the ground box they stand on. Its walls (layer
/// "FieldCollider") and the DeadArea trigger around and below it are plain colliders of the scene.
/// </summary>
public class Field : MonoBehaviour
{
    [SerializeField] private Transform[] spawnPoints;
    [SerializeField] private BoxCollider ground;

    public Transform[] SpawnPoints => spawnPoints;
    public BoxCollider Ground => ground;
}
