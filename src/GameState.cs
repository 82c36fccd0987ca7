/// <summary>
/// Numbers game phases in blocks of ten: start, play, boss, result, scene move and continue modal,
/// with DEBUG_MENU set apart at 99.
/// </summary>
public enum GameState
{
	NONE = 0,
	START_PRODUCT_UI = 1,

	START_PRODUCT_MIKO = 2,

	GAME_PLAYING = 11,
	GAME_PAUSING = 12,

	GAME_SKILL_PRODUCT = 13,

	BOSS_APPEARANCE_UI = 21,

	BOSS_APPEARANCE_OBJECT = 22,

	BOSS_SUBJURED = 23,
	BOSS_NOMAL_APPEARANCE = 24,
	BOSS_NOMAL_SUBJURED = 25,

	RESULT_CLEAR_PRODUCT = 31,
	RESULT_FAILED_PRODUCT = 32,
	MOVE_NEXT_SCENE = 41,
	CONTINUE_MODAL = 51,

	DEBUG_MENU = 99
}
