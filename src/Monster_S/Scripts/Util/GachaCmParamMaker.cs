/*
 * Builds the gacha CM argument JSON from character entries set in the inspector. Awake hands it to
 * the InterruptedSceneControl on the "Gacha_cm" object, and Update rebuilds argJson every frame
 * for viewing.
 */
using UnityEngine;
using System;
using System.Collections;

public class GachaCmParamMaker : MonoBehaviour
{
	// デバック情報
	public string  argJson = string.Empty;

	// インスペクタ設定情報
	public GachaCmController.GachaCmCharacterData[] charaData = new GachaCmController.GachaCmCharacterData[1];

	// 初期化
	void Awake()
	{
		SetArgJson();
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		argJson = buildJson();
	}

	private string buildJson()
	{
		var json = new Hashtable();
		foreach (var val in charaData)
		{
			// メッセージ内の改行を反映させる
			val.message = val.message.Replace("\\n", "\n");
		}
		// Uses the "data" key that GachaCmController.SetJsonData reads.
		json.Add("data", charaData);

		string jsonString = Dorbetor.NewJSON.JsonEncode(json);
		return jsonString;
	}
	
	private void SetArgJson() {

		Debug.Log("GachaCmParamMaker::SetArgJson");

		GameObject gachaCM = GameObject.Find("Gacha_cm");
		// Without that object, nothing is sent.
		if( gachaCM == null ) {
			Debug.Log("Not Found <Gacha_cm>");
			return;
		}
		InterruptedSceneControl interruptedSceneControl = gachaCM.GetComponent<InterruptedSceneControl>();
		
		if( interruptedSceneControl != null ) {
			interruptedSceneControl.setArgJson ( buildJson() );
		}
	}
}
