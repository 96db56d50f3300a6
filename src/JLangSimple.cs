/*
 * Sets the sibling Text to the localized string once at Start, then removes itself.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector; 

public class JLangSimple : MonoBehaviour {
	[HideLabel]
	public JLang.Data data;

	void Start () {
		string str = data.ToStr();
		if(GetComponent<Text>()){ GetComponent<Text>().text = str; }
		Destroy(this);
	}
}
