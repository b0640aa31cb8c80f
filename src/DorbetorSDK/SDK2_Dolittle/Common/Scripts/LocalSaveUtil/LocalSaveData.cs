using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[System.Serializable]
public class GameScreenPausePlayerData : LocalSaveDataBase
{
    public int ball_remain = 10;

    public int pause_quest_id = -1;

    public override void Save(SaveSettingData setting)
    {
        ES2.Save(ball_remain, setting.GetSaveTagName (this, "ball_remain"),setting.settings);    
        ES2.Save(pause_quest_id, setting.GetSaveTagName (this, "pause_quest_id"),setting.settings);
    }
    
    public override void Load(SaveSettingData setting)
    {
        string key = setting.GetSaveTagName (this, "ball_remain");
        if (ES2.Exists(key))
        {
            ball_remain = ES2.Load<int>(key,setting.settings);
        }
        else
        {
            ball_remain = 0;
        }

        key = setting.GetSaveTagName (this, "pause_quest_id");
        if (ES2.Exists(key))
        {
            pause_quest_id = ES2.Load<int>(key,setting.settings);
        }
        else
        {
            pause_quest_id = 0;
        }
    }
}

[System.Serializable]
public class GameScreenPauseData : LocalSaveDataBase
{
    public SphereCollider[] targetCollider;


    public GameScreenPausePlayerData player = new GameScreenPausePlayerData();

    public override void Save(SaveSettingData setting)
    {
	  	this.player.Save (setting);

        if (this.targetCollider != null && this.targetCollider.Length > 0) {
            ES2.Save (this.targetCollider, setting.GetSaveTagName (this, "TargetCollider"), setting.settings);    
        }
    }

    public override void Load(SaveSettingData setting)
    {
        if (!ES2.Exists(setting.fileName))
        {
            return;
        }
        this.player.Load (setting);

        string key = setting.GetSaveTagName (this, "TargetCollider");
        if (ES2.Exists(key))
        {
            this.targetCollider = ES2.LoadArray<SphereCollider>(key,setting.settings);
        }
        else
        {
			this.targetCollider = null;
        }
    }
}
