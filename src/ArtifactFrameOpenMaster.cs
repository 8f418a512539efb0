/*
 * Serializable row pairing an artifact frame number with a stage value.
 */
using UnityEngine;

[System.Serializable]
public class ArtifactFrameOpenMaster
{
	public int frame_num;
	public int stage;
}
