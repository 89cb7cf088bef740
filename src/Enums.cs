namespace Enums
{
	public enum eGameMode { Classic, Arcade }

	public enum eGoal { Combo, ChainReaction, Trophy, Points }

	public enum eGameState { Normal, Win, Lost, Over, Pachinko }

	/// <summary>
	/// Bubble sprites and the other colour arrays are indexed by this value.
	/// </summary>
	public enum eBBColor { Blue, Green, Purple, Red, Yellow }

	/// <summary>
	/// LevelManager.CreateLevelDif casts bit i of a subset to the malus, in this order.
	/// </summary>
	public enum eAvailableMalus { Exploding, Square, Inflating, Intermediate, ColorBomb, Speakers, Ice }

	public enum eBonus { Med, MoreTime, TripleScore, Afro, MostColorStays, ZapColor, ColorBomb, Speakers, Disco, Ticket, None }

	/// <summary>
	/// Indexed 0, 1, 2 by the buttons' sprite and colour arrays. UNLOCKED is AVAILABLE under a second name.
	/// </summary>
	public enum ButtonState { LOCKED, AVAILABLE, SELECTED, UNLOCKED = AVAILABLE }
}
