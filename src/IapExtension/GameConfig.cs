namespace IapExtension
{
    /// <summary>
    /// The game-config data's one row; the CSV parser fills the properties by name.
    /// </summary>
    public class GameConfig
    {
        public int StartingGem { get; set; }
        public int GemsPerRound { get; set; }
        public int ScoresForBonus { get; set; }
        public int GemsPerBonus { get; set; }
        public int ThemeProlongDays { get; set; }
    }
}
