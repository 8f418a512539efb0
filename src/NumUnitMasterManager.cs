using UnityEngine;

public class NumUnitMasterManager : MasterManager {
	
    private static NumUnitMasterManager _instance;
	
    public static NumUnitMasterManager Instance {
    	get{
    		if(_instance == null) {
    			_instance = new GameObject("NumUnitMasterManager").AddComponent<NumUnitMasterManager>();
    			DontDestroyOnLoad(_instance.gameObject);
    		}
    		return _instance;
		}
    }
	
	private NumUnitMasterTable table;
	
	/// <summary>
	/// The table must be loaded before SetLang. Language is fixed at creation, so a later language
	/// change is not picked up.
	/// </summary>
	void Awake () {
		
		table = (NumUnitMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("NumUnitMasterTable");
		SetLang();
	}
	
	private string lang = "ja";
	
	private void SetLang(){
		lang = StringMasterManager.Instance.GetLangName();
	}

	/// <summary>
	/// A single shared instance is reused, so every call overwrites the result of the previous one.
	/// </summary>
	private NumUnitData numUnitData = new NumUnitData();

	/// <summary>
	/// Rows are walked in order up to the row whose digits equal the string length. The last
	/// non-empty unit seen wins, and topCharaNum counts the leading digits shown before it. For
	/// example, with a unit on the 5-digit row and an 8-digit string, topCharaNum is 4 and the
	/// decimal count is 0.
	/// </summary>
	public NumUnitData GetNumUnitData(string bigIntNumString){
		int numLength = bigIntNumString.Length;
		string unit = string.Empty;
		int topCharaNum = 0;
		for(int i=0;i<table.All.Count;i++){
			NumUnitMaster master = table.All[i];
			string langUnit = GetUnitByLang(master);
			if(langUnit != string.Empty){
				unit = langUnit;
				topCharaNum = 1;
			}else{
				topCharaNum++;
			}
			if(master.digits == numLength){
				break;
			}
		}

		numUnitData.unit = unit;
		numUnitData.topCharaNum = topCharaNum;

		// When no unit applies, nothing follows the point. With 1–2 leading digits two decimals
		// are shown, with 3 one, and with 4 none. Other counts keep the previous call's value.
		if(numUnitData.unit == string.Empty){
			numUnitData.underCharaNum = 0;
		}else{
			switch(numUnitData.topCharaNum){
				case 1:
				case 2:
					numUnitData.underCharaNum = 2;
					break;
				case 3:
					numUnitData.underCharaNum = 1;
					break;
				case 4:
					numUnitData.underCharaNum = 0;
					break;
			}
		}

		return numUnitData;
	}
	
	/// <summary>
	/// An unknown language code falls back to the ja column.
	/// </summary>
	private string GetUnitByLang(NumUnitMaster master){
		
		switch(lang){
		case "en":
			return master.en;
		case "sc":
			return master.sc;
		case "ko":
			return master.ko;
		case "tc":
			return master.tc;
		case "ja":
			return master.ja;
		}
		
		return master.ja;
		
	}
}

public class NumUnitData{
	public string unit;//単位
	public int topCharaNum;//頭の数字のマス数
	public int underCharaNum;//末尾の数字のマス数
}
