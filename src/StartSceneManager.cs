/*
 * Runs the boot scene. Awake applies device settings; Start resets local notifications, sends a
 * Boot event, then runs ExecSceneChange, which chains a server version check and an asset bundle
 * check before choosing the next scene. The title scene is loaded directly only when no update is
 * needed and push registration has already succeeded; otherwise the push scene comes first. Once
 * resume checks are enabled, returning from the background reruns the same chain.
 */
using UnityEngine;
using DG.Tweening;

public class StartSceneManager : MonoBehaviour
{
    bool debugMode = Define.DEBUG_MODE;

    bool isEnableResumeCheck = false;    // 最初のアップデート確認が終わるまでアプリが中断から再開する時の処理が動かないようにするためのフラグ

    void Awake()
    {
        QualitySettings.vSyncCount = 0;
        // -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen from dimming.
        Screen.sleepTimeout = -1;
        Input.gyro.enabled = true;

        // デバッグモードでない場合はdebug.logを切る
        if (!debugMode)
            Debug.logger.logEnabled = false;
    }

    void Start()
    {
        LocalNotification.ResetAllLocalNotifications();

        AnalyticsManager.Instance.SendEvent("Boot", AnalyticsManager.SEND_TYPE.ALL);        //アプリ起動

        ExecSceneChange();
    }

    /// <summary>
    /// 以下を順番で確認しながらシーン遷移を行う
    /// ①サーバーに接続して、アプリのバージョンが古かった場合はアプリをダウンロードして遷移
    /// ②アセットバンドルの更新が必要な場合、DLして更新してからタイトルシーンに遷移
    /// ③更新の必要がない場合はそのままタイトルシーンに遷移
    /// </summary>
    void ExecSceneChange()
    {
        VersionChecker.Instance.CheckVersion((versionResult) =>
        {
            switch (versionResult)
            {
                case VersionChecker.RESULT_TYPE.VERSION_UP:     // アプリのバージョンアップあり
                    // Only this branch enables resume checks, and it returns without loading a
                    // scene, so the chain runs again when the app comes back to the foreground.
                    isEnableResumeCheck = true;
                    return;
                case VersionChecker.RESULT_TYPE.NOT_VERSION_UP:
                default:
                    break;
            }

            AssetBundleManager.Instance.CheckAssetVersion((assetResult) =>
            {
                switch (assetResult)
                {
                    case AssetBundleManager.RESULT_TYPE.VERSION_UP: // アセットのアップデートあり
                        // The download is given the title as its destination; no scene is loaded
                        // here.
                        AssetBundleManager.Instance.StartDownloadAssetBundle(SceneManager.FROM_TYPE.TITLE);
                        break;
                    case AssetBundleManager.RESULT_TYPE.NOT_VERSION_UP:
                    default:
                        // The push scene loads the title after a short delay, so both branches end
                        // at the title scene.
                        if (PushRegistManager.GetPushRegistState())
                            Application.LoadLevel("title");
                        else
                            Application.LoadLevel("push_scene");
                        break;
                }
            });
        });
    }

    /// <summary>
    /// アプリ中断、再開コールバック
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        // 最初のアップデート確認が終わるまでアプリが中断から再開した時にシーン遷移が行われないようにする
        if (!isEnableResumeCheck)
            return;


        if (pauseStatus)
        {
            // 中断
        }
        else
        {
            // 再開したらアップデートサーバーに接続してキッチリ最新版へアップデート
            ExecSceneChange();
        }
    }
}
