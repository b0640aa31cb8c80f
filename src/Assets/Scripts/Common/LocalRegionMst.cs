/*
 * Serializable record pairing a numeric region ID with its name.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

[System.Serializable]
public class LocalRegionMst
{
	public int mId;
	public string mName;
}
