/*
 * Builds a vertical list of banners under this object from the banner array that MypageControl
 * fetches from the server. Start finds the MypageControl and runs a coroutine that waits until it
 * reports IsReady, then clones the hidden template once per entry, one clone per frame. Input on
 * the list stays off until the clones exist, and with no banner data the object hides itself.
 * IsReady turns true once either path has finished, and EnableGUI lets the owner switch every
 * child collider on or off.
 */
using UnityEngine;

public class MypageBannerControl : MonoBehaviour {
	////////////////////////////////////////////////////////////////////////////////
	public MypageBanner original;
	public UIDragScrollView dragPanelContents;
	public float total_height = 0;

	////////////////////////////////////////////////////////////////////////////////
	MypageControl mypage_control = null;

	////////////////////////////////////////////////////////////////////////////////
	bool initialized = false;
	public bool IsReady{
		get{
			return initialized;
		}
	}

	////////////////////////////////////////////////////////////////////////////////
	void Awake(){
		// The template stays hidden so only its clones show; drag and collider stay off until
		// there is something to drag.
		original.gameObject.SetActive(false);
		dragPanelContents.enabled = false;
		collider.enabled = false;
	}
	void Start(){
		mypage_control = FindObjectOfType(typeof(MypageControl)) as MypageControl;

		if(mypage_control!=null){
			StartCoroutine(CreateBanner());
		}
	}
	void OnDestroy () {
		StopAllCoroutines();
	}

	////////////////////////////////////////////////////////////////////////////////
	System.Collections.IEnumerator CreateBanner(){

		while(!mypage_control.IsReady)
			yield return new WaitForEndOfFrame();

		// バナーの取得ができてなかったら何もしない
		if(mypage_control.BannerData==null){
			InitializeEnd();
			initialized=true;
			yield break;
		}

		MypageControl.MypageBannerData[] datas = mypage_control.BannerData;

		// バナー作成
		if(datas!=null){
			int count=0;
			const float PADDING = 189;
			const float MYPAGE_BANNER_SIZE = 278;

			foreach(var data in datas){
				yield return new WaitForEndOfFrame();

				var obj_banner = MonoBehaviour.Instantiate(original.gameObject) as GameObject;
				if(obj_banner==null)
					continue;

				// Each clone sits 189 units below the previous one, so the third banner (count 2)
				// lands at y = -378.
				float posY = count * (-PADDING);
				count ++;

				obj_banner.transform.parent = gameObject.transform;
				obj_banner.transform.transform.localPosition = new Vector3(0f,posY,0f);
				obj_banner.transform.localScale = Vector3.one;

				var mb = obj_banner.GetComponent<MypageBanner>();
				// Grows by 278 per created banner, e.g. 834 after three.
				total_height += MYPAGE_BANNER_SIZE;

				if(mb!=null)
					mb.bannerData = data;
				obj_banner.SetActive(true);
			}

			collider.enabled = true;
			var box_coll = collider as BoxCollider;
			if(box_coll!=null){
				float sizeX = box_coll.size.x;
				// Refits the collider to the new children, then the earlier width is put back so
				// only height and depth follow the list.
				NGUITools.UpdateWidgetCollider(box_coll, true);
				box_coll.size = new Vector3(sizeX, box_coll.size.y, box_coll.size.z);
			}

			dragPanelContents.enabled = true;
		}else{
			InitializeEnd();
		}

		initialized=true;
	
	}

	void InitializeEnd(){
		gameObject.SetActive(true);

		// このままSetActive(false)するとバナーが他よりも優先して表示されてしまうので、
		// 先にコライダーを無効にしておく
		var coliders = gameObject.GetComponentsInChildren <BoxCollider> ();
		foreach (var c in coliders) {
			c.enabled = false;
		}
		
		gameObject.SetActive (false);	
	}

	////////////////////////////////////////////////////////////////////////////////
	public void EnableGUI(bool enable){
		var objs = GetComponentsInChildren<Collider>();	
		foreach(var obj in objs){
			obj.enabled = enable;
		}

	}
}
