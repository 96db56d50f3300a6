/*
 * Builds a localized chat line for a death, choosing Korean or English through JLang by the kind
 * of death.
 */
using UnityEngine;

public static class Die {
	public enum Type {
		OnAttacked = 0,
		Fall,
	}
	public static string GetChatMsg(Type _type, string _killed, string _killer="") {
		switch(_type) {
			case Type.OnAttacked:
				string enMsg = _killer + " punished " + _killed + ".";
				string koMsg = _killer + "이 " + _killed + "을 처치했습니다.";
				return JLang.Get(koMsg, enMsg);
			case Type.Fall:
				enMsg = _killed + " falled.";
				koMsg = _killed + "가 낙사했습니다.";
				return JLang.Get(koMsg, enMsg);
		}
		// Returned for any value outside the two listed types.
		return "undefined death";
	}
}
