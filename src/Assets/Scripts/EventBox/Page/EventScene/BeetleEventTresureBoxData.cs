/*
 * Holds one treasure box's meter value, fixed at construction, and an open flag that SetOpen
 * changes.
 */
using UnityEngine;

namespace EventParam
{
	public class BakusouEventTresureBoxData
	{
		int _meter;
		public bool _isOpen;
		
		public BakusouEventTresureBoxData (int meter) 
		{
			this._meter = meter;
		}
		
		public int Meter
		{
			get 
			{
				return this._meter;
			}
		}
		
		public bool isOpen
		{
			get 
			{
				return this._isOpen;
			}
		}
		
		public void SetOpen(bool value) 
		{
			this._isOpen = value;
		}
	}
}
