/*
 * Chooses between Korean and English by the static locale: Kor gives Korean, Auto gives Korean
 * only when the system language is Korean, and any other locale gives English. Data and LongData
 * each hold a string pair and differ only in inspector layout. Get accepts either class or a bare
 * pair; the ToStr extensions choose the same way but return an empty string for null.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public static class JLang {
	[System.Serializable]
	public class Data {
		[LabelWidth(35)]
		public string ko;
		[LabelWidth(35)]
		public string en;

		public Data() { }
		public Data(string _ko, string _en) {
			ko = _ko;
			en = _en;
		}
	}
	[System.Serializable]
	public class LongData {
		[TextArea]
		public string ko;
		[TextArea]
		public string en;

		public LongData() { }
		public LongData(string _ko, string _en) {
			ko = _ko;
			en = _en;
		}
	}
	/// <summary>
	/// Starts as English; because the field is static, a change affects every later lookup.
	/// </summary>
	public static Locale locale = Locale.Eng;
	/// <summary>
	/// Unlike ToStr, a null data here throws when the chosen field is read.
	/// </summary>
	public static string Get(Data data) {
		switch(JLang.locale){
			case Locale.Kor:
				return data.ko;
			case Locale.Auto:
				SystemLanguage systemLanguage = Application.systemLanguage;
				if(systemLanguage == SystemLanguage.Korean) {
					return data.ko;
				} else {
					return data.en;
				}
			default:
				return data.en;
		}
	}
	public static string Get(LongData data) {
		switch(JLang.locale){
			case Locale.Kor:
				return data.ko;
			case Locale.Auto:
				SystemLanguage systemLanguage = Application.systemLanguage;
				if(systemLanguage == SystemLanguage.Korean) {
					return data.ko;
				} else {
					return data.en;
				}
			default:
				return data.en;
		}
	}
	/// <summary>
	/// Extension form; null returns an empty string instead of throwing.
	/// </summary>
	public static string ToStr(this Data data) {
		if(data == null) { return string.Empty; }
		switch(JLang.locale){
			case Locale.Kor:
				return data.ko;
			case Locale.Auto:
				SystemLanguage systemLanguage = Application.systemLanguage;
				if(systemLanguage == SystemLanguage.Korean) {
					return data.ko;
				} else {
					return data.en;
				}
			default:
				return data.en;
		}
	}
	public static string ToStr(this LongData data) {
		if(data == null) { return string.Empty; }
		switch(JLang.locale){
			case Locale.Kor:
				return data.ko;
			case Locale.Auto:
				SystemLanguage systemLanguage = Application.systemLanguage;
				if(systemLanguage == SystemLanguage.Korean) {
					return data.ko;
				} else {
					return data.en;
				}
			default:
				return data.en;
		}
	}
	public static string Get(string _ko, string _en) {
		switch(JLang.locale){
			case Locale.Kor:
				return _ko;
			case Locale.Auto:
				SystemLanguage systemLanguage = Application.systemLanguage;
				if(systemLanguage == SystemLanguage.Korean) {
					return _ko;
				} else {
					return _en;
				}
			default:
				return _en;
		}
	}
}
