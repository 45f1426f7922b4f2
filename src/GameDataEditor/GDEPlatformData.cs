namespace GameDataEditor
{
    /// <summary>
    /// A row of the schema "Platform": a streaming platform: its viewers, commission, leaderboard,
    /// the action conditions lit for each category and the six progress rewards.
    /// </summary>
    public class GDEPlatformData
    {
        /// <summary>The row's key; empty when the key isn't found.</summary>
        public string Key = string.Empty;

        public string name;
        public int icon_index;
        public float commission;
        public float viewer_increment;
        public int max_viewer;
        public string lb_name;
        public string lb_id_google;
        public int condition_attention;
        public int condition_devastator;
        public int condition_criminal;
        public int reward_1_category;
        public int reward_1_threshold;
        public int reward_1_int;
        public string reward_1_string;
        public int reward_2_category;
        public int reward_2_threshold;
        public int reward_2_int;
        public string reward_2_string;
        public int reward_3_category;
        public int reward_3_threshold;
        public int reward_3_int;
        public string reward_3_string;
        public int reward_4_category;
        public int reward_4_threshold;
        public int reward_4_int;
        public string reward_4_string;
        public int reward_5_category;
        public int reward_5_threshold;
        public int reward_5_int;
        public string reward_5_string;
        public int reward_6_category;
        public int reward_6_threshold;
        public int reward_6_int;
        public string reward_6_string;

        public GDEPlatformData(string key)
        {
            if (GDEDataManager.LoadData(key, "Platform", this))
            {
                Key = key;
            }
        }
    }
}
