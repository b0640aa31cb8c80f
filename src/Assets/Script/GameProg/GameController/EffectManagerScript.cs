/*
 * make instantiates a prefab under mHolder, or under this object when mHolder is unset, at the
 * local origin with unit scale, and records it in mMadeList so that allClose can destroy it.
 * makeDisp keeps one display at a time in mDispObj and destroys the previous one first. Punch
 * marks also go into mPunchList so deletePunch can clear them alone. Particles are picked by index
 * from three arrays, and play ignores indices out of range.
 */
using System.Collections.Generic;
using UnityEngine;

// The game screen's effects: shows the one-shot displays (boss encounter, victory, damage, ...),
// punch marks on hit enemies and the particles of the skills.
public class EffectManagerScript : MonoBehaviour
{
	public enum Particle
	{
		FEVER_GAUGE,
		GUN_POINT,
		BALL_POINT,
		ZENI_POINT,
		SCORE_POINT,
	}

	public Transform mHolder;

	public GameObject mBossEncountPrefab;
	public GameObject mBossLastAttackInfoPrefab;
	public GameObject mBossLastShotFailedPrefab;
	public GameObject mBossLastShotPunchPrefab;
	public GameObject mVictoryPrefab;
	public GameObject mVSWinPrefab;
	public GameObject mVSLosePrefab;
	public GameObject mDamageInfoPrefab;
	public GameObject mDamageEffectPrefab;
	public GameObject mPunchPrefab;
	public GameObject mBoxHitPrefab;
	public GameObject mFeverChargePrefab;
	public GameObject mHormingCoinPrefab;
	public GameObject mHormingFeverPrefab;

	public ParticleSystem[] mEffectParticles;
	public ParticleSystem[] mMemberParticles;
	public ParticleSystem[] mPowUpParticles;

	private GameObject mDispObj;
	/// <summary>
	/// A subset of mMadeList; deletePunch removes each entry from both lists.
	/// </summary>
	private List<GameObject> mPunchList = new List<GameObject>();
	private List<GameObject> mMadeList = new List<GameObject>();

	GameObject make( GameObject prefab )
	{
		if ( prefab == null )
		{
			return null;
		}
		GameObject obj = Instantiate( prefab ) as GameObject;
		obj.transform.parent = ( mHolder != null ) ? mHolder : transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		obj.SetActive( true );
		// Destroyed objects compare equal to null in Unity, so pruning here keeps the list from
		// growing with every effect.
		mMadeList.RemoveAll( o => o == null );
		mMadeList.Add( obj );
		return obj;
	}

	GameObject makeDisp( GameObject prefab )
	{
		// The old display goes even when the new prefab is null, which leaves mDispObj null.
		closeDispObj();
		mDispObj = make( prefab );
		return mDispObj;
	}

	public void closeDispObj()
	{
		if ( mDispObj != null )
		{
			mMadeList.Remove( mDispObj );
			Destroy( mDispObj );
		}
		mDispObj = null;
	}

	public void allClose()
	{
		closeDispObj();
		deletePunch();
		foreach ( GameObject obj in mMadeList )
		{
			if ( obj != null )
			{
				Destroy( obj );
			}
		}
		mMadeList.Clear();
		stopAll( mEffectParticles );
		stopAll( mMemberParticles );
		stopAll( mPowUpParticles );
	}

	public void makemBossEncount()
	{
		makeDisp( mBossEncountPrefab );
	}

	public void makeBossLastAttackInfo()
	{
		makeDisp( mBossLastAttackInfoPrefab );
	}

	public void makemBossLastShotFailed()
	{
		makeDisp( mBossLastShotFailedPrefab );
	}

	public void makemBossLastShotPunch()
	{
		// Uses make, not makeDisp, so it stacks over the current display and lasts until allClose.
		make( mBossLastShotPunchPrefab );
	}

	public void makeVictoryDisp()
	{
		makeDisp( mVictoryPrefab );
	}

	public void makeVSWinDisp()
	{
		makeDisp( mVSWinPrefab );
	}

	public void makeVSLoseDisp()
	{
		makeDisp( mVSLosePrefab );
	}

	public void makeDamageInfo()
	{
		make( mDamageInfoPrefab );
	}

	public void makeDamageEffect( float dam )
	{
		GameObject obj = make( mDamageEffectPrefab );
		if ( obj == null )
		{
			return;
		}
		UILabel label = obj.GetComponentInChildren<UILabel>();
		if ( label != null )
		{
			// Rounded to the nearest whole number, so 12.6 shows as "13".
			label.text = Mathf.RoundToInt( dam ).ToString();
		}
	}

	public GameObject makeBoxHit()
	{
		GameObject obj = make( mBoxHitPrefab );
		if ( obj == null )
		{
			// Without a prefab, an empty placeholder is returned so callers never get null; it is
			// tracked so allClose removes it.
			obj = new GameObject( "BoxHit" );
			obj.transform.parent = ( mHolder != null ) ? mHolder : transform;
			mMadeList.Add( obj );
		}
		return obj;
	}

	public void makeFeverChargeEffect( Vector3 pos )
	{
		GameObject obj = make( mFeverChargePrefab );
		if ( obj != null )
		{
			obj.transform.position = pos;
		}
	}

	// A punch mark at the hit point (the middle for a whole-screen attack), showing the damage.
	public void setPunch( EnemyControllerScript enemy, int id, float sc, int dam, Vector3 pos, TargetControllerScript._PIN pin )
	{
		GameObject obj = make( mPunchPrefab );
		if ( obj == null )
		{
			return;
		}
		mPunchList.Add( obj );
		obj.transform.position = pos;
		PunchMarkScript punch = obj.GetComponent<PunchMarkScript>();
		if ( punch != null )
		{
			// Marks on the left half are mirrored: pos.x -0.3 with sc 1.2 gives a scale of (-1.2,
			// 1.2, 1).
			float side = ( pos.x < 0.0f ) ? -1.0f : 1.0f;
			punch.init();
			punch.setScale( new Vector3( side * sc, sc, 1.0f ) );
		}
		UILabel label = obj.GetComponentInChildren<UILabel>();
		// A negative damage leaves the prefab's own label text.
		if ( label != null && 0 <= dam )
		{
			label.text = dam.ToString();
		}
	}

	public void setPunch( EnemyControllerScript enemy, int id, int dam )
	{
		// Scale 1 at the world origin, with no pin.
		setPunch( enemy, id, 1.0f, dam, Vector3.zero, TargetControllerScript._PIN._NULL );
	}

	public void deletePunch()
	{
		foreach ( GameObject obj in mPunchList )
		{
			if ( obj != null )
			{
				mMadeList.Remove( obj );
				Destroy( obj );
			}
		}
		mPunchList.Clear();
	}

	public void setEffectParticle( Particle id )
	{
		// The Particle value is the array index, so the enum order must match mEffectParticles.
		play( mEffectParticles, (int)id );
	}

	public void setMemberEffectParticle( int plId )
	{
		play( mMemberParticles, plId );
	}

	public void setEffectPowUp( int plId )
	{
		play( mPowUpParticles, plId );
	}

	void play( ParticleSystem[] list, int id )
	{
		if ( list == null || id < 0 || id >= list.Length || list[id] == null )
		{
			return;
		}
		// The object is activated before Play so that a system left inactive can show.
		list[id].gameObject.SetActive( true );
		list[id].Play();
	}

	void stopAll( ParticleSystem[] list )
	{
		if ( list == null )
		{
			return;
		}
		foreach ( ParticleSystem p in list )
		{
			if ( p != null )
			{
				// Only stops the systems; their objects stay active.
				p.Stop();
			}
		}
	}
}
