/*
 * Shows a button as enabled or disabled. SetEnable stores the flag, and Draw toggles the enabled
 * and disabled sprites, greys the label to half brightness, and switches the UIButtonMessage_bis
 * and UIButtonOffset components on or off to match. The state starts enabled, and Start draws it
 * once.
 */
using UnityEngine;

public class ButtonToggleComponent : MonoBehaviour {
	
	public GameObject spriteEnable = null;
	public GameObject spriteDisable = null;
	public UILabel label = null;
	private bool mEnable = true;
	
	public bool enable
	{
		get { return mEnable; }
	}
	
	// Use this for initialization
	void Start () {
		Draw();
	}
	
	// Update is called once per frame
	void Update () {
	}

	private void Draw()
	{
		if ( spriteEnable )
			spriteEnable.SetActive( mEnable );
		
		if ( spriteDisable )
			spriteDisable.SetActive( !mEnable );

		if (label != null)
		{
			label.color = mEnable ? new Color(1.0f, 1.0f, 1.0f) : new Color(0.5f, 0.5f, 0.5f);
		}

		UIButtonMessage_bis tappedMsg = GetComponent<UIButtonMessage_bis>();
		if (tappedMsg != null)
		{
			tappedMsg.enabled = mEnable;
		}

		UIButtonOffset tappedOfs = GetComponent<UIButtonOffset>();
		if (tappedOfs != null)
		{
			tappedOfs.enabled = mEnable;
		}
	}

	public void SetEnable(bool value)
	{
		mEnable = value;
		Draw();
	}
}
