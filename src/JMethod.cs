using UnityEngine;

/// <summary>
/// Small shared helpers and extensions.
/// </summary>
public static class JMethod
{
    /// <summary>
    /// Sets the layer of the object and of every object below it.
    /// </summary>
    public static void ChangeLayersRecursively(Transform tr, int layer)
    {
        tr.gameObject.layer = layer;
        for (int i = 0; i < tr.childCount; i++)
        {
            ChangeLayersRecursively(tr.GetChild(i), layer);
        }
    }

    /// <summary>
    /// Copies a list row template under the parent. Templates are kept hidden, so the copy is
    /// switched on before it is returned.
    /// </summary>
    public static T Inatnatiate<T>(T template, Transform parent) where T : Component
    {
        T ins = Object.Instantiate(template, parent);
        ins.gameObject.SetActive(true);
        return ins;
    }

    /// <summary>
    /// Money text, with thousands separators and no decimals, like the money labels.
    /// </summary>
    public static string ToStr(this float val)
    {
        return val.ToString("N0");
    }

    /// <summary>
    /// Changes only the alpha of the material's main color.
    /// </summary>
    public static void SetAlpha(this Material mat, float alpha)
    {
        Color c = mat.color;
        c.a = alpha;
        mat.color = c;
    }
}
