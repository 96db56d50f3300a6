/*
 * Contract for an object moved by an outside update call with two floats and a time step.
 */
using UnityEngine;

public interface IControlMove
{
	void UpdateByGM(float x, float y, float delT);
}
