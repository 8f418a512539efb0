/*
 * Keeps an in-memory count of remaining seconds for each string key, and lets named flags pause
 * that count. Progress calls subtract one frame's delta from a pending value in tempRemainSecList.
 * Pending values move into remainSecSaveDict once a second, on app suspend, and before any direct
 * read or subtraction.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class StageTimer : MonoBehaviour
{
	const string REMAIN_SEC_SAVE_KEY = "REMAIN_SEC_SAVE_KEY";

	static StageTimer _instance = null;
	public static StageTimer Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = new GameObject( "StageTimer" ).AddComponent<StageTimer>();
			}

			return _instance;
		}
	}

	LocalTimer localTimer;

	List<string> pauseFlagList = new List<string>();

	StringBuilder stringBuilder = new StringBuilder();

	void Awake()
	{
		localTimer = LocalTimer.Create ("LocalTimer");
		localTimer.isSuspendStop = true;
	}

	float tempSaveTimer;

	void Update()
	{
		// Flushes pending values about once a second. The accumulator restarts at zero, so any
		// time past one second is dropped.
		tempSaveTimer += Time.deltaTime;
		if( tempSaveTimer >= 1f )
		{
			SaveTempRemainSec();
			tempSaveTimer = 0;
		}
	}

	bool isChangeTempData;

	void SaveTempRemainSec()
	{
		if( isChangeTempData == true )
		{
			// A copy of the keys, since SetRamainSec drops each key's pending value.
			foreach( string key in new List<string>( tempRemainSecList.Keys ) )
			{
				SetRamainSec( key, tempRemainSecList[key] );
			}

			tempRemainSecList.Clear();
			isChangeTempData = false;
		}
	}

	void OnApplicationPause( bool isSuspend )
	{
		if( isSuspend )
		{
			SaveTempRemainSec();
		}
	}

	Dictionary<string, float> tempRemainSecList = new Dictionary<string, float>();

	// 時間を進める
	public float ProgressAndGetRemainSec( string key )
	{
		// The first call for a key seeds the pending value from the stored one. Later calls before
		// the next flush progress from that pending value.
		float remainSec = 0;
		if( tempRemainSecList.ContainsKey( key ) == true )
		{
			remainSec = tempRemainSecList[key];
		}
		else
		{
			remainSec = GetRemainSec( key );
			tempRemainSecList.Add( key, remainSec );
		}

		// Uses the LocalTimer's delta, which Pause and Resume act on. For example, 0.5 s left
		// minus a 0.8 s delta gives -0.3, clamped to 0. The upper bound also stops a negative
		// delta from adding time.
		float newRemainSec = remainSec - (float)localTimer.deltaTime;
		newRemainSec = Mathf.Clamp( newRemainSec, 0, remainSec );
		tempRemainSecList[key] = newRemainSec;
		isChangeTempData = true;

		return newRemainSec;
	}

	public float ForceProgressAndGetRemainSec( string key )
	{
		float remainSec = 0;
		if( tempRemainSecList.ContainsKey( key ) == true )
		{
			remainSec = tempRemainSecList[key];
		}
		else
		{
			remainSec = GetRemainSec( key );
			tempRemainSecList.Add( key, remainSec );
		}

		// Same steps, but with Unity's frame delta instead of the LocalTimer's.
		float newRemainSec = remainSec - Time.deltaTime;
		newRemainSec = Mathf.Clamp( newRemainSec, 0, remainSec );
		tempRemainSecList[key] = newRemainSec;
		isChangeTempData = true;

		return newRemainSec;
	}

	public float GetRemainSecWithoutProgress( string key )
	{
		SaveTempRemainSec();

		return GetRemainSec( key );
	}

	public void MinusRemainSec( string key, float minusSec )
	{
		// The flush must come first, because SetRamainSec drops the key's pending value and any
		// progress since the last flush would be lost.
		SaveTempRemainSec();

		var remainSec = GetRemainSec( key );
		var newRemainSec = remainSec - minusSec;
		newRemainSec = Mathf.Clamp( newRemainSec, 0, remainSec );

		SetRamainSec( key, newRemainSec );
	}

	public double GetDeltaTime()
	{
		return localTimer.deltaTime;
	}

	public void Pause( string flagName )
	{
		if( pauseFlagList.Contains( flagName ) == false )
		{
			pauseFlagList.Add( flagName );
		}

		// Pauses on every call, even when the flag is already held.
		localTimer.Pause();
	}

	public void Resume( string flagName )
	{
		if( pauseFlagList.Contains( flagName ) == true )
		{
			pauseFlagList.Remove( flagName );
		}

		// Resumes only once every flag is cleared. Passing a name that was never paused still
		// resumes when the list is empty.
		if( pauseFlagList.Count == 0 )
		{
			localTimer.Resume();
		}
	}

	public bool IsPause()
	{
		return localTimer.IsPause();
	}

	Dictionary<string, float> remainSecSaveDict = new Dictionary<string, float>();

	public float GetRemainSec( string key )
	{
		if( remainSecSaveDict.ContainsKey( key ) == true )
		{
			return remainSecSaveDict[key];
		}

		// Unknown keys read as 0 seconds left.
		return 0;
	}

	public void SetRamainSec( string key, float sec )
	{
		// A pending progressed value would override the value set here, so it is dropped.
		tempRemainSecList.Remove( key );
		if( remainSecSaveDict.ContainsKey( key ) == true )
		{
			remainSecSaveDict[key] = sec;
		}
		else
		{
			remainSecSaveDict.Add( key, sec );
		}
	}

	public void ResetRamainSec( string key )
	{
		// Zeroes only keys already stored. An unknown key stays absent and still reads as 0.
		tempRemainSecList.Remove( key );
		if( remainSecSaveDict.ContainsKey( key ) == true )
		{
			remainSecSaveDict[key] = 0;
		}
	}

	string GetRemainSecSaveKey( string key )
	{
		stringBuilder.Length = 0;
		return stringBuilder.Append( REMAIN_SEC_SAVE_KEY ).Append( "_" ).Append( key ).ToString();
	}
}
