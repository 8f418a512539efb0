/*
 * Detail dialog for artifacts that adds an image reference to the inherited dialog.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アーティファクト詳細ダイアログ
/// </summary>
public class ArtifactDetailDialog : DetailDialog
{
    [SerializeField] public Image image;
}
