/*
 * Writes the localized long text into the sibling Text at Start, then removes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class JLangSimpleLong : MonoBehaviour
{
	public JLang.LongData data;

	void Start()
	{
		string str = JLang.ToStr(data);
		if(GetComponent<Text>()){ GetComponent<Text>().text = str; }
		Destroy(this);
	}
}
