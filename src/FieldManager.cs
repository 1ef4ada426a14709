using UnityEngine;
using HyperCasual;

/// <summary>
/// Holds the arena of the match and finds where on it a falling player can be put back.
/// </summary>
public class FieldManager : SingletonMonoBehaviour<FieldManager>
{
    [SerializeField] private Field field;
    // Distance kept from the ground's edge, so a rescued player lands well inside the field.
    [SerializeField] private float safeMargin = 2f;

    public Field currentField => this.field;

    /// <summary>
    /// The point on top of the current field's ground nearest to position, at least safeMargin
    /// inside its edges. The ground box is taken as unrotated.
    /// </summary>
    public Vector3 GetSafeArea(Vector3 position)
    {
        Transform t = field.Ground.transform;
        Vector3 scale = t.lossyScale;
        Vector3 size = field.Ground.size;
        Vector3 center = t.TransformPoint(field.Ground.center);
        float halfX = Mathf.Max(size.x * scale.x * 0.5f - safeMargin, 0f);
        float halfZ = Mathf.Max(size.z * scale.z * 0.5f - safeMargin, 0f);
        return new Vector3(
            Mathf.Clamp(position.x, center.x - halfX, center.x + halfX),
            center.y + size.y * scale.y * 0.5f,
            Mathf.Clamp(position.z, center.z - halfZ, center.z + halfZ));
    }
}
