/*
 * Places map pieces under mTransBase from colon-separated text made of name,x,y[,scaleX,scaleY]
 * entries, then every frame pans the map and rebuilds text in the same format from the scene.
 * Start runs init once: it hides every mObj, splits the text and gives each entry one MapTipObj,
 * which finds, positions and shows the matching child. Update runs proc, which clamps the pan
 * horizontally, moves mTransBase, and then has writeObj serialize every object tagged CityMap into
 * mWriteParam.
 */
using UnityEngine;

public class CityMapScript  : MonoBehaviour
{
	public Transform mScaleBase;
	public Transform mTransBase;
	public GameObject[] mObj;
	
	public int mID;
	public string[] paramString;//改修対象
	public string[] mParam;
	public MapTipObj[] mMapTipObj;
	public Transform mLookPoint;
	public Vector3 mLookPos;
	public TweenScale mScale;
	public GameObject mMaskObj;
	public GameObject mInputObj;
	public Rect mLimit;
	
	public string mWriteParam;
	void Start()
	{
		init();
	}
	
	void Update()
	{
		proc();
	}

	public void proc()
	{
		// Negated, so the base is moved opposite the look point's local position.
		mLookPos = -mLookPoint.localPosition;
		
		Vector3 p = mLookPos;
		float scaleRate = mScaleBase.localScale.x;
		scaleRate -= 1.0f;
		if (scaleRate < 0f)
		{
			scaleRate = 0f;
		}
		// Extra horizontal room grows by 160 units for each unit of scale above 1. For example,
		// scale 1.5 gives 80, so x is clamped to plus or minus 272. Scales below 1 add nothing.
		scaleRate *= 160f;
		
		float xh = 96f*2f;
		float yh = 96f*2f;
		if (p.x > (xh+scaleRate))
		{
			p.x = xh+scaleRate;	
		}
		if ((-xh-scaleRate) > p.x)
		{
			p.x = -xh-scaleRate;
		}
		
		mTransBase.localPosition = p;
		
		writeObj();
	}
	
	public void init()
	{
		for (int i = 0;i < mObj.Length;++i)
		{
			mObj[i].SetActive(false);
		}
		
		string _s = paramString[mID];
		
		// The literal assigned here is what gets parsed; each ':' segment becomes one MapTipObj.
		_s = 
		"CityMap,0,0" +
		":gHamakaze,227,180,2.0,2.0" +
		":gNightLow,-17,43" +
		":pPhoto,-246,89" +
		":Icon00,-174,-26" +
		":gSeiran,-204,283,1.5" +
		":Face01,-146,157" 
		;
		
		//parse
		mParam = _s.Split(':');
		int size = mParam.Length;
		mMapTipObj = new MapTipObj[size];
		for (int i = 0;i < size;++i)
		{
			mMapTipObj[i] = new MapTipObj();
			mMapTipObj[i].init(mTransBase, mParam[i]);
			mMapTipObj[i].objectSetup();
		}
	}
	
	private void writeObj()
	{
		GameObject[] objA = GameObject.FindGameObjectsWithTag("CityMap");
		int objASize = objA.Length;
		mWriteParam = string.Empty;
		for (int i = 0;i < objASize;++i)
		{
			if (i > 0)
			{
				mWriteParam += ":";
			}

			Vector3 v = objA[i].transform.localPosition;
			// Coordinates are truncated toward zero, so 12.9 is written as 12 and -12.9 as -12.
			int x = (int)(v.x);
			int y = (int)(v.y);
			
			mWriteParam += objA[i].name + "," + x.ToString() + "," + y.ToString();
			// Only objects with a SprFlash child get the two extra scale fields, which match the
			// optional fields that MapTipObj.init reads back.
			Transform sprFlash = objA[i].transform.Find("SprFlash");
			if (sprFlash)
			{
				Vector3 s = sprFlash.localScale;
				mWriteParam += "," + s.x.ToString() + "," + s.y.ToString();
			}
		}
	}
	
	public void setFade()
	{
		mMaskObj.SetActive(true);
	}
}
