/// <summary>
/// Holds the string IDs of the achievements and leaderboards as constants in the nested class
/// ACHI_ID. There are three Fugitive steps, four Progamer steps, eight Car_Collector steps and two
/// leaderboards, for mission and driving time. Each value is its constant's name in lower case.
/// </summary>
public class Achievement
{
	// GPGS 업적, 리더보드 ID
	public class ACHI_ID
	{
		public const string Achievement_Fugitive_1 = "achievement_fugitive_1";
		public const string Achievement_Fugitive_2 = "achievement_fugitive_2";
		public const string Achievement_Fugitive_3 = "achievement_fugitive_3";

		public const string Achievement_Progamer_1 = "achievement_progamer_1";
		public const string Achievement_Progamer_2 = "achievement_progamer_2";
		public const string Achievement_Progamer_3 = "achievement_progamer_3";
		public const string Achievement_Progamer_4 = "achievement_progamer_4";

		public const string Achievement_Car_Collector_1 = "achievement_car_collector_1";
		public const string Achievement_Car_Collector_2 = "achievement_car_collector_2";
		public const string Achievement_Car_Collector_3 = "achievement_car_collector_3";
		public const string Achievement_Car_Collector_4 = "achievement_car_collector_4";
		public const string Achievement_Car_Collector_5 = "achievement_car_collector_5";
		public const string Achievement_Car_Collector_6 = "achievement_car_collector_6";
		public const string Achievement_Car_Collector_7 = "achievement_car_collector_7";
		public const string Achievement_Car_Collector_8 = "achievement_car_collector_8";

		/// <summary>
		/// The two leaderboard IDs share the class with the achievement IDs; only the prefix sets
		/// them apart.
		/// </summary>
		public const string Leaderboard_Mission = "leaderboard_mission";
		public const string Leaderboard_Driving_Time = "leaderboard_driving_time";
	}
}
