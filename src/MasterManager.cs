using UnityEngine;

/// <summary>
/// マスターデータ管理クラスの基底
/// </summary>
public abstract class MasterManager : MonoBehaviour
{
}
