using UnityEngine;
using System.Text;

/// <summary>
/// Singleton for localized text looked up by key.
/// </summary>
public class StringMasterManager : MasterManager {
	private static StringMasterManager _instance;

	private StringMasterTable table;

	public static StringMasterManager Instance {
		get {
			if(_instance == null) {
				GameObject stringMasterManager = new GameObject("StringMasterManager");
				_instance = stringMasterManager.AddComponent<StringMasterManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	void SetLang() {
		// Always sets Japanese; the other language branches below are reached only if lang is
		// changed elsewhere.
		lang = "ja";
	}

	/// <summary>
	/// Empty means not yet set, which GetLangName uses to trigger SetLang.
	/// </summary>
	private string lang = string.Empty;

	void Awake () {
		table = (StringMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("StringMasterTable");
		SetLang();
	}
	
	private StringMaster GetMasterData(string key) {
		// Linear scan per lookup; an unknown key yields an empty StringMaster, which ends as an
		// empty string in Get.
		for(int i=0;i<table.All.Count;i++) {
			StringMaster item = table.All[i];
			if (item.key == key) {
				return item;
			}
		}
		return new StringMaster();
	}
	
	/// <summary>
	/// The Get from key.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name = "replaceArgs">replace args.</param>
	public string Get(string key,params string[] replaceArgs) {
		StringMaster sm = GetMasterData(key);

		string str = GetStrByLang(sm);
		// A null text for the chosen language returns an empty string instead of throwing.
		if(str == null) {
			return string.Empty;
		}
		
		StringBuilder sb = new StringBuilder(str);
		if( replaceArgs != null && replaceArgs.Length > 0 ) {
			for(int i=0;i<replaceArgs.Length;i++) {
				// Placeholders are one-based: replaceArgs[0] fills [p1], so with {"5","gold"} the
				// text "[p1] [p2]" becomes "5 gold".
				string pStr = "[p" + (i+1) + "]";
				sb.Replace(pStr,replaceArgs[i]);
			}
		}
		// Master text stores the two characters backslash and n; they are turned into a real line
		// break after the placeholders are filled.
		sb.Replace(@"\n","\n");	//改行を差し込む.
		return sb.ToString();
	}

	/// <summary>
	/// Get the specified key and replaceArg.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="replaceArg">Replace argument.</param>
	public string Get(string key,string replaceArg) {
		string[] replaceArgs = null;
		// A null argument passes null through so no placeholder is touched.
		if(replaceArg != null) {
			replaceArgs = new string[]{ replaceArg };
		}
		return Get(key,replaceArgs);
	}

	/// <summary>
	/// Get the specified key and replaceArgInt.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="replaceArgInt">Replace argument int.</param>
	public string Get(string key,int replaceArgInt) {
		return Get(key,replaceArgInt.ToString());
	}


	/// <summary>
	/// Get the specified key and replaceArgFloat.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="replaceArgFloat">Replace argument float.</param>
	public string Get(string key,float replaceArgFloat) {
		// Uses the current culture's float formatting, so the decimal separator can vary by device
		// locale.
		return Get(key,replaceArgFloat.ToString());
	}
	
	private string GetStrByLang(StringMaster stringMaster) {

		switch(lang) {
		case "ko":
			return stringMaster.ko;
		case "en":
			return stringMaster.en;
		case "tc":
			return stringMaster.tc;
		case "sc":
			return stringMaster.sc;
		case "ja":
			return stringMaster.ja;
		default:
			return stringMaster.ja;
		}
	}

	/// <summary>
	///	言語名を取得
	/// </summary>
	/// <returns>The lang name.</returns>
	public string GetLangName() {
		// Guards calls that arrive before Awake has run.
		if (lang == string.Empty) {
			SetLang();
		}
		return lang;
	}
}
