using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// 미리 만들어진 Animation Curve를 얻기 위한 싱글톤
/// _다운, 업_노말, 소프트1, 소프트2
/// </summary>
public class ACurveManager : MonoBehaviour {
	/// <summary>
	/// The first instance wins; later ones leave the static untouched.
	/// </summary>
	public static ACurveManager ins;

	public AnimationCurve zozzz;
	public AnimationCurve zzhoo;
	public AnimationCurve zoohz;
	public AnimationCurve zhhho;

	void Awake () {
		// A second instance does not replace the first, and it is not destroyed either.
		if(ins){ return; }
		ins = this;
	}
}
