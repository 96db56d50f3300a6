/*
 * Contract for UI groups told when the toggle at an index turns on or off.
 */
using UnityEngine;

public interface IUiToggleGroup
{
	void OnToggleOn(int idx);
	void OnToggleOff(int idx, bool isAllTglOff);
}
