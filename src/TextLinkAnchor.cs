/*
 * Makes a UILabel look and act like a link, with an underline sprite under the printed text, link
 * colours and a padded box collider. Refresh recomputes all of this from the label's printed size
 * and pivot, so it must run again after the text or enable changes; SetEnable does so. The style
 * methods only recolour when enabled, so a disabled anchor leaves the label's colour to its
 * caller.
 */
using UnityEngine;

/// <summary>
/// テキストにリンクマークを付けるスクリプト
/// </summary>
namespace UserBoard
{
public class TextLinkAnchor : MonoBehaviour
{
	public bool			enable;
	public UISprite		mUnderlineSprite; //テキストのアンダーライン
	public Color		linkColor = new Color(1.0f, 0.94f, 0.0f);
	public Color		activeColor = new Color(0.94f, 0.0f, 0.0f);
	public float		offsetBottom = 1.0f;
	public float		collisionPadding = 10.0f;

	// Use this for initialization
	void Start ()
	{
		Refresh();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	/// <summary>
	///  リフレッシュする
	/// </summary>
	public void Refresh()
	{
		UILabel label = GetComponent<UILabel>();
		if(label == null){
			Debug.Log("Not found UILabel !");
			return;
		}
		var pivot = label.pivotOffset;
		
		// 下線のビジビリティ
		mUnderlineSprite.gameObject.SetActive(enable);
		// 下線の場所を整える
		if (enable) {
			// With pivot offset (0.5, 0.5), printed size 100×20 and offsetBottom 1, the underline
			// starts at (-50, -11).
			mUnderlineSprite.transform.localPosition = new Vector3(
				-label.printedSize.x * pivot.x,
				-label.printedSize.y * pivot.y - offsetBottom,
				0
			);
			mUnderlineSprite.width = (int)label.printedSize.x;
			mUnderlineSprite.height = 2;
			mUnderlineSprite.depth = label.depth;
		}
		ChangeStyleDefault();
		
		BoxCollider box = this.GetComponent<BoxCollider>();
		if(box != null){
			float padding = collisionPadding;
			
			Vector2 printedSize = label.printedSize;
			box.size = new Vector3(printedSize.x + padding * 2, printedSize.y + padding * 2, 0);
			// The collider grows by the padding on each side: text of 100×20 with padding 10 gives
			// 120×40, centred on the text whatever the pivot.
			box.center = new Vector3(printedSize.x * (0.5f - pivot.x), printedSize.y * (0.5f - pivot.y), 0);
			box.enabled = enable;
		}
	}

	/// <summary>
	///  通常状態のスタイルを適応する
	/// </summary>
	public void ChangeStyleDefault()
	{
		if (!enable)
			return;
		UILabel label = GetComponent<UILabel>();
		if(label == null)
			return;

		label.color = linkColor;
		mUnderlineSprite.color = linkColor;
	}

	/// <summary>
	///  ボタンが押されている状態のスタイルを適応する
	/// </summary>
	public void ChangeStyleActive()
	{
		if (!enable)
			return;
		UILabel label = GetComponent<UILabel>();
		if(label == null)
			return;

		label.color = activeColor;
		mUnderlineSprite.color = activeColor;
	}

	/// <summary>
	///  ビジビリティを設定する
	/// </summary>
	public void SetEnable(bool input)
	{
		enable = input;
		Refresh();
	}
}
} //namespace UserBoard
