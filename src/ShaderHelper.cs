/*
 * Caches the shader property IDs for _Color and _TintColor in Awake.
 */
using UnityEngine;

public class ShaderHelper: MonoBehaviour {

    public static ShaderHelper ins;
    public static int color;
    public static int tintColor;

    void Awake() {
        ins = this;
        color = Shader.PropertyToID("_Color");
        tintColor = Shader.PropertyToID("_TintColor");
    }
}
