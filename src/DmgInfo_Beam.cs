using UnityEngine;

/// <summary>
/// The damage record for a beam: the hit and where it was fired from.
/// </summary>
public class DmgInfo_Beam {
	public float dmg { get; set; }	// 피격 효과 후 실제 대미지. 방어력 등에 의해 적용될 수도 있다.
	public RaycastHit hit { get; set; }
	public Transform fireRoot { get; set; } // 발사 위치
}
