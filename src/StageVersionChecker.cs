/*
 * Checks the app version and then the asset bundle version when the stage starts and each time the
 * app returns from pause. isCanCheck blocks new checks while one is in flight. Stage input and the
 * stage timer are reopened before checking, and blocked again under this class's flag name if
 * either version is out of date.
 */
using UnityEngine;

public class StageVersionChecker : MonoBehaviour
{
	const string STAGE_STATE_FLAG_NAME = "STAGE_VERSION_CHECKER";

	bool isCanCheck = true;

	void Start()
	{
		ExecCheck();
	}

	void OnApplicationPause( bool pauseStatus )
	{
		if( pauseStatus == true )
		{
			return;
		}

		ExecCheck();
	}

	void ExecCheck()
	{
		if( isCanCheck == false ) return;

		ResumeStageState();
		isCanCheck = false;

		VersionChecker.Instance.CheckVersion( ( versionResult ) =>
		{
			switch( versionResult )
			{
				case VersionChecker.RESULT_TYPE.VERSION_UP:
				{
					StopStageState();
					isCanCheck = true;
					return;
				}
			}

			// Reached only when the app version is not out of date. The guard reopens only when
			// the asset result arrives.
			AssetBundleManager.Instance.CheckAssetVersion( ( assetResult ) =>
			{
				isCanCheck = true;
				switch( assetResult )
				{
					case AssetBundleManager.RESULT_TYPE.VERSION_UP:
					{
						StopStageState();
						AssetBundleManager.Instance.StartDownloadAssetBundle( SceneManager.FROM_TYPE.STAGE );
						return;
					}
				}
			} );
		} );
	}

	void StopStageState()
	{
		StageTimer.Instance.Pause( STAGE_STATE_FLAG_NAME );
		StageStateManager.Instance.SetDisableFlag( StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME );
		StageStateManager.Instance.SetDisableFlag( StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME );
	}

	void ResumeStageState()
	{
		StageTimer.Instance.Resume( STAGE_STATE_FLAG_NAME );
		StageStateManager.Instance.ClearDisableFlag( StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME );
		StageStateManager.Instance.ClearDisableFlag( StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME );

	}
}
