/*
 * Writes the current local time to mText every frame as 24-hour hours and minutes (HH:mm).
 */
using System;
using UnityEngine;

public class watchScript : MonoBehaviour {

	public UILabel mText;
	
	void Start () {
		
	}
    void Update()
    {
        DateTime local = DOCMTimeUtil.getLocalNow();
        string disp_time = local.ToString("HH:mm");
        mText.text = disp_time;
    }
}
