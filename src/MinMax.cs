/// <summary>
/// Serializable pair of float bounds, set in the constructor or the inspector.
/// </summary>
[System.Serializable]
public class MinMax {
    public float min; 
    public float max;

    public MinMax(float _min, float _max) {
        min = _min;
        max = _max;
    }
}
