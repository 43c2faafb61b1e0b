using System;
using System.Collections.Generic;

// 服务器的果树数据模型，由 JsonUtility 从 game/info 的 "game" 和 "config" 填充。
namespace GameData
{
    /// <summary>
    /// 苹果的成长阶段；数值与 fruit_config 的下标一致，RIPE 为成熟。
    /// </summary>
    public enum GrowState
    {
        GROW1 = 0,
        GROW2 = 1,
        GROW3 = 2,
        GROW4 = 3,
        RIPE = 4
    }

    [Serializable]
    public class FruitsItem
    {
        public string pos;//果实位置
        public float grow_time;//已成长的秒数
    }

    [Serializable]
    public class FruitConfigItem
    {
        public float time;//该阶段的成长秒数
    }

    [Serializable]
    public class RedPacketData
    {
        public int type;//0 无，1 新手红包，2 广告红包
    }

    /// <summary>
    /// 玩家数据（"game"）
    /// </summary>
    [Serializable]
    public class GameRoot
    {
        public long total_gold;
        public long used_gold;
        public int fruit_count;//果篮里的柚子
        public int sun_gain_used_times;
        public List<FruitsItem> fruits;
        public RedPacketData red_packet;
    }

    /// <summary>
    /// 配置数据（"config"）
    /// </summary>
    [Serializable]
    public class GameConfig
    {
        public float fruit_grow_time;
        public float fruit_grow_water_count;
        public List<FruitConfigItem> fruit_config;
        public int sun_gain_day_times;
        public float sun_fall_duration;
    }

    public class GameInfo
    {
        public GameRoot root;
        public GameConfig config;
    }
}
