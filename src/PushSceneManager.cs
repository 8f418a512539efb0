/*
 * Waits half a second after Start, then loads the title scene.
 */
using UnityEngine;

public class PushSceneManager : MonoBehaviour
{
    void Start()
    {
        // Invoke finds the method by this string, so the string must match the method name
        // exactly.
        Invoke("ChnageScene", 0.5f);
    }

    void ChnageScene()
    {
        Application.LoadLevel("title");
    }
}
