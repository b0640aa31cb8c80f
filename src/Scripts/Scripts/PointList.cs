/*
 * Serializable wrapper holding one array of positions.
 */
using UnityEngine;

[System.Serializable]
public class PointList
{
	public Vector3[] mPosition;
}
