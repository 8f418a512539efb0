/*
 * Tracks, for each input category in TYPE, a set of named flags that each disable that category. A
 * category counts as enabled only while it holds no flag, so several callers can block the same
 * input independently with their own names.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageStateManager : MonoBehaviour
{
	public enum TYPE
	{
		STAGE_OBJ_TAP,
		STAGE_UI_TAP,
		GLOBAL_MENU_TAP,
		STAGE_OBJ_POP,
	}

	// インスタンス
	static StageStateManager _instance = null;

	public static StageStateManager Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = new GameObject( "StageStateManager" ).AddComponent<StageStateManager>();
			}

			return _instance;
		}
	}

	List<List<string>> flagNameList = new List<List<string>>();

	void Awake()
	{
		// Creates one list per enum value in declaration order, so the enum's integer value
		// indexes the list directly.
		for( int i = 0; i < System.Enum.GetValues( typeof( TYPE ) ).Length; i++ )
		{
			flagNameList.Add( new List<string>() );
		}
	}

	public void SetDisableFlag( TYPE type, string flagName )
	{
		int index = GetListIndex( type );
		if( flagNameList[index].Contains( flagName ) == false )
		{
			flagNameList[index].Add( flagName );
		}
	}

	public void ClearDisableFlag( TYPE type, string flagName )
	{
		int index = GetListIndex( type );
		if( flagNameList[index].Contains( flagName ) == true )
		{
			flagNameList[index].Remove( flagName );
		}
	}

	public bool IsEnable( TYPE type )
	{
		int index = GetListIndex( type );
		return flagNameList[index].Count == 0;
	}

	int GetListIndex( TYPE type )
	{
		return ( int )type;
	}
}
