/*
 * Shared enums for locale choice and for how a value is applied: add, multiply or percent forms.
 */
using UnityEngine;

public enum Locale
	{
		Auto, 
		Kor, 
		Eng
	}

public enum ValType
{
	Add,
	Multiply,
	Percent,
	PercentAdd,
}
