/*
 * Shares one instance through instance, which finds an existing one or else makes a new object for
 * it. init clears mIsLoadEnd and starts a coroutine that loads each name in mTextureNames from
 * Resources into the same slot of mTextureData, then sets the flag, so callers wait on mIsLoadEnd.
 * close stops the loading, empties the slots and asks Unity to unload unused assets.
 */
using System.Collections;
using UnityEngine;

// Loads the pictures the tutorial screens show (the guide character, normal and smiling) before the tutorial starts.
public class TutorialResourceMngScript : MonoBehaviour
{
	private static TutorialResourceMngScript s_Instance;

	public string[] mTextureNames = new string[] { "Tutorial/Texture/tutorial_chara", "Tutorial/Texture/tutorial_chara_smile" };
	public Texture2D[] mTextureData = new Texture2D[2];
	public bool mIsLoadEnd;

	public static TutorialResourceMngScript instance
	{
		get
		{
			if ( s_Instance == null )
			{
				s_Instance = FindObjectOfType( typeof( TutorialResourceMngScript ) ) as TutorialResourceMngScript;
				if ( s_Instance == null )
				{
					GameObject obj = new GameObject( "TutorialResourceMng" );
					s_Instance = obj.AddComponent<TutorialResourceMngScript>();
				}
			}
			return s_Instance;
		}
	}

	void Awake()
	{
		// The first instance to wake becomes the shared one; any later one does not replace it.
		if ( s_Instance == null )
		{
			s_Instance = this;
		}
	}

	void OnDestroy()
	{
		if ( s_Instance == this )
		{
			s_Instance = null;
		}
	}

	public void init()
	{
		mIsLoadEnd = false;
		StartCoroutine( load() );
	}

	IEnumerator load()
	{
		mTextureData = new Texture2D[mTextureNames.Length];
		for ( int i = 0; i < mTextureNames.Length; i++ )
		{
			// A missing resource, or one that is not a texture, leaves null in its slot.
			mTextureData[i] = Resources.Load( mTextureNames[i] ) as Texture2D;
			// One load per frame: with the two default names, mIsLoadEnd becomes true two frames
			// after init.
			yield return null;
		}
		mIsLoadEnd = true;
	}

	public void close()
	{
		StopAllCoroutines();
		mTextureData = new Texture2D[mTextureNames.Length];
		mIsLoadEnd = false;
		Resources.UnloadUnusedAssets();
	}
}
