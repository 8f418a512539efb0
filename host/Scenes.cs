using UnityEngine;

/// <summary>
/// The scene table: the root components each scene the game loads holds, one root object per component,
/// named after it (the scenes themselves were Unity assets and are absent).
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        EngineHost.Scenes["start_scene"] = new[] { "Camera", "StartSceneManager" };
        EngineHost.Scenes["push_scene"] = new[] { "Camera", "PushSceneManager", "PushRegistManager" };
        EngineHost.Scenes["title"] = new[] { "Camera", "TitleDebugManager", "SceneManager" };
        EngineHost.Scenes["stage"] = new[] {
            "Camera", "AspectCamera", "StageManager", "EnemyManager", "PopManager", "TapObjManager",
            "StageVersionChecker", "StageButtonListener", "GlobalMenuManager", "PlayerStatusManager",
            "SkillManager", "ServantManager", "ArtifactManager", "GachaManager", "TradeCenterManager",
            "ShopManager", "ItemManager", "DungeonManager", "EventManager", "DailyOrderManager", "VipManager",
            "ConfigMenuManager", "PlayDataManager", "MaterialManager", "PresentManager", "NewsManager",
            "ReturnBonusManager", "SpecialDialogManager", "VideoRouletteManager", "AdManager",
            "AdmobBanner", "AdmobInterstitial", "IMobileBanner", "StageDebugManager" };
        EngineHost.Scenes["story"] = new[] { "Camera", "StoryManager", "StoryDebugManager" };
        EngineHost.Scenes["test"] = new[] { "Camera", "Test" };
    }
}
