using UnityEngine;

/// <summary>
/// Base for everything that lives on the field: characters, creatures and pickups.
/// </summary>
public class Actor : MonoBehaviour
{
    public JLang.Data fullName;
    public Sprite icon;
    /// <summary>
    /// Offset from the pivot to the body's center; shots aim at and return to tr.position + centerOffset.
    /// </summary>
    public Vector3 centerOffset;
    /// <summary>
    /// Offset from the pivot to where floating UI marks (damage text) appear.
    /// </summary>
    public Vector3 uiMarkOffset;

    Transform tr_;

    /// <summary>
    /// Cached on first use, so it also works on a prefab that never woke (the pools spawn prefab.tr).
    /// </summary>
    public Transform tr
    {
        get
        {
            if (tr_ == null)
                tr_ = transform;
            return tr_;
        }
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }
}
