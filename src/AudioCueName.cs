// Sound cue names; AudioManager indexes its allCues array by this order.
public enum AudioCueName
{
	charge, duck, duck_from_standing, empty_flask, energy_low, energy_pickup, explosion, jump, kiss, land, lose_helmet,
	magnet, mammoth_incoming, mctrollt1, menu_select, Miderel_out_of_breath, moth, pickup_collected,
	resume_game_countdown_get_ready, resume_game_countdown_go, rocket, sack_collected, seeing_stars, speak_death_flying,
	speak_death_flying_hugoline, speak_dizzy, spingame_dud, spingame_fanfare, spingame_tick, trollcopter, wheelie, witch_laugh
}
