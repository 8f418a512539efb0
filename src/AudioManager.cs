/*
 * Plays looping background music and one-shot sound effects from Resources, caching clips by path
 * and tracking which track is current and whether it is paused. Fades run as coroutines guarded by
 * a generation counter: every call that starts a new fade or changes playback directly bumps the
 * counter first, and a running fade exits once its captured value no longer matches. Muting only
 * sets the music volume to zero, so the track keeps its place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// BGM と SE の再生 (Resources/Sound/bgm, Resources/Sound/se の名前で指定)
/// シーンをまたいで BGM を鳴らし続ける
/// </summary>
public class AudioManager : MonoBehaviour
{
	private static AudioManager _instance;

	public static AudioManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("AudioManager").AddComponent<AudioManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	const string BGM_PATH = "Sound/bgm/";
	const string SE_PATH = "Sound/se/";
	const float BGM_VOLUME = 1f;
	const float FADE_SEC = 1f;	// フェードの秒数

	AudioSource bgmSource;
	AudioSource seSource;
	Dictionary<string, AudioClip> clipDic = new Dictionary<string, AudioClip>();

	/// <summary>
	/// A paused track keeps its name here, and asking to play that same name again restarts it from
	/// the beginning.
	/// </summary>
	string currentBgmName = string.Empty;	// 再生中(一時停止中を含む)のBGM
	bool isBgmPaused;
	bool isBgmMute;
	bool isSeMute;
	int fadeId;	// フェードの世代 (StopFade で進めると実行中のフェードが終わる)

	void Awake()
	{
		bgmSource = gameObject.AddComponent<AudioSource>();
		bgmSource.loop = true;
		seSource = gameObject.AddComponent<AudioSource>();
	}

	public void PlaySe(string seName, float volume = 1f)
	{
		if (isSeMute || string.IsNullOrEmpty(seName))
			return;

		seSource.volume = volume;
		seSource.PlayOneShot(GetClip(SE_PATH, seName));
	}

	/// <summary>
	/// BGM再生。同じBGMが鳴っている時はそのまま
	/// </summary>
	public void PlayBgm(string bgmName)
	{
		if (string.IsNullOrEmpty(bgmName) || (bgmName == currentBgmName && !isBgmPaused))
			return;

		StopFade();
		StartBgm(bgmName);
		bgmSource.volume = GetBgmVolume();
	}

	/// <summary>
	/// 今のBGMをフェードアウトしてから次のBGMをフェードインする
	/// </summary>
	public void PlayBgmCrossFade(string bgmName)
	{
		if (string.IsNullOrEmpty(bgmName) || (bgmName == currentBgmName && !isBgmPaused))
			return;

		StopFade();
		// With nothing playing the fade-out length is 0, so only the fade-in runs.
		StartCoroutine(ExecFade(0f, currentBgmName == string.Empty ? 0f : FADE_SEC, bgmName, false));
	}

	/// <summary>
	/// 次に鳴らすBGMを読み込んでおく
	/// </summary>
	public void LoadBgm(string bgmName)
	{
		if (string.IsNullOrEmpty(bgmName))
			return;

		GetClip(BGM_PATH, bgmName);
	}

	/// <summary>
	/// delaySec 秒待ってからフェードアウトして止める
	/// </summary>
	public void StopBgm(float delaySec = 0f)
	{
		if (currentBgmName == string.Empty)
			return;

		StopFade();
		StartCoroutine(ExecFade(delaySec, FADE_SEC, null, true));
	}

	public void StopBgmImmediately()
	{
		StopFade();
		bgmSource.Stop();
		currentBgmName = string.Empty;
		isBgmPaused = false;
	}

	public void PauseBgm()
	{
		if (currentBgmName == string.Empty || isBgmPaused)
			return;

		StopFade();
		bgmSource.Pause();
		isBgmPaused = true;
	}

	/// <summary>
	/// 一時停止したBGMをフェードインで再開
	/// </summary>
	public void FadeResumeBgm()
	{
		if (!isBgmPaused)
			return;

		isBgmPaused = false;
		bgmSource.UnPause();
		// A zero fade-out makes ExecFade only fade the resumed clip in from silence.
		StartCoroutine(ExecFade(0f, 0f, null, false));
	}

	public void SetBgmMuteMode(bool mute)
	{
		isBgmMute = mute;
		StopFade();
		bgmSource.volume = GetBgmVolume();
	}

	public void SetSeMuteMode(bool mute)
	{
		isSeMute = mute;
	}

	void StartBgm(string bgmName)
	{
		bgmSource.Stop();
		bgmSource.clip = GetClip(BGM_PATH, bgmName);
		bgmSource.Play();
		currentBgmName = bgmName;
		isBgmPaused = false;
	}

	/// <summary>
	/// delaySec 待って fadeOutSec でフェードアウトし、止めるか nextBgmName に替えてフェードインする
	/// (fadeOutSec 0 ならフェードインだけ)。StopFade で途中で終わる
	/// </summary>
	IEnumerator ExecFade(float delaySec, float fadeOutSec, string nextBgmName, bool isStop)
	{
		int id = fadeId;
		if (delaySec > 0f)
			yield return new WaitForSeconds(delaySec);

		// Fading out starts from the current volume, e.g. from 1 over 1 second the volume is 0.75
		// after 0.25 seconds.
		float fromVolume = bgmSource.volume;
		for (float time = 0f; time < fadeOutSec; time += Time.deltaTime)
		{
			if (id != fadeId)
				yield break;
			bgmSource.volume = fromVolume * (1f - time / fadeOutSec);
			yield return null;
		}
		if (id != fadeId)
			yield break;

		if (isStop)
		{
			// This also bumps the generation, which is harmless because the coroutine ends right
			// here.
			StopBgmImmediately();
			yield break;
		}
		if (nextBgmName != null)
			StartBgm(nextBgmName);

		for (float time = 0f; time < FADE_SEC; time += Time.deltaTime)
		{
			if (id != fadeId)
				yield break;
			// The target is read each frame, but a mute change bumps the generation and ends this
			// loop anyway.
			bgmSource.volume = GetBgmVolume() * time / FADE_SEC;
			yield return null;
		}
		if (id == fadeId)
			bgmSource.volume = GetBgmVolume();
	}

	void StopFade()
	{
		fadeId++;
	}

	float GetBgmVolume()
	{
		return isBgmMute ? 0f : BGM_VOLUME;
	}

	AudioClip GetClip(string path, string clipName)
	{
		AudioClip clip;
		if (!clipDic.TryGetValue(path + clipName, out clip))
		{
			clip = Resources.Load<AudioClip>(path + clipName);
			// A failed load is cached as well, so a missing name is not searched for again.
			clipDic[path + clipName] = clip;
		}
		return clip;
	}
}
