/*
 * Records successful push-notification registration. It subscribes to NCMBManager.onRegistration
 * and, when a callback arrives with a null error message, saves a flag that the startup scene
 * reads through GetPushRegistState.
 */
using UnityEngine;
using NCMB;

public class PushRegistManager : MonoBehaviour
{
    const string PUSH_REGIST_STATE_SAVE_KEY = "PUSH_REGIST_STATE_SAVE_KEY";

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void OnEnable()
    {
        NCMBManager.onRegistration += OnRegistration;
    }

    void OnRegistration(string errorMessage){
        if (errorMessage == null) {
            Debug.Log ("OnRegistrationSucceeded");

            SetPushRegistState();

        } else {
            Debug.Log ("OnRegistrationFailed:"+errorMessage);

        }
    }

    public static bool GetPushRegistState()
    {
        return SaveWrapper.GetBool(PUSH_REGIST_STATE_SAVE_KEY);
    }

    void SetPushRegistState()
    {
        SaveWrapper.SetBool(PUSH_REGIST_STATE_SAVE_KEY, true);
    }
}
