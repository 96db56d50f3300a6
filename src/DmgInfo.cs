using UnityEngine;

/// <summary>
/// Clone copies fields shallowly, so the from, to, p, buff and enchant references stay shared with
/// the original.
/// </summary>
public class DmgInfo : System.ICloneable {
	public float dmg { get; set; }	// 피격 효과 후 실제 대미지. 방어력 등에 의해 적용될 수도 있다.
	public float offensePoint { get; set; } // 기본 공격력. 무기 등 스킬 데이터를 토대로 계산되는 값. 방어력 적용 안 됨. 데미지에 영향 끼침.
	public float crtRate { get; set; } // 치명타 배율

	public RaycastHit hit { get; set; }
	public Actor from { get; set; }
	public Actor to { get; set; }
	public Vector3 force { get; set; }
	public Shot p { get; set; }
	public float speed { get; set; }
	public DmgType dmgType { get; set; }
	public Buff buff { get; set; } // 스킬 시전으로 얻은 버프 (버프화살 등...)
	public Skill.Craft.Enchant enchant;
	/// <summary>
	/// The number of extra derived shots still to spawn.
	/// </summary>
	public int leftSubShotCnt { get; set; } // 파생 발사체를 몇 개 더 뿌릴 건지
	public bool isDirectHit=true; // 직격 피격인지
	public object Clone() {
		return this.MemberwiseClone(); // 클래스의 얕은 복사본(shallow Clone)을 생성합니다.
	}
}
