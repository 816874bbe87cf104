/// <summary>
/// Sound effect identifiers grouped by numeric range: 1 to 7 for interface actions, 100 to 117 for
/// general match-three play, 200 to 208 in the block headed Monkey, and 300 upward for in-game
/// boosters. game_add_boosters, at 305, sits after the closing group marker. No member has value 0,
/// so default(soundEffectsTypes) names no member.
/// </summary>
public enum soundEffectsTypes
{
    ui_openClosePanel = 1,
    ui_select = 2,
    ui_collectCoin = 3,
    ui_prelevel_booster_select = 4,
    ui_start_game = 5,
    ui_add_moves = 6,
    ui_no_moves = 7,

    // {{ Game Sounds
    // Match-3 general
    game_break_ice = 100,
    game_lock = 101,
    game_create_bomb = 102,
    game_create_hypercube = 103,
    game_create_star_bomb = 104,

    game_buying_extra_moves = 105,
    game_charging_weapon = 106,
    game_flying_amulet_part = 107,
    game_match3_p1 = 108,
    game_match3_p2 = 109,
    game_match3_p3 = 110,
    game_match3_p4 = 111,
    game_match3_p5 = 112,
    game_match3_p6 = 113,


    game_hummer_booster_bomb = 114,
    game_hyper_cube_lightning = 115,
    game_level_complete = 116,
    game_level_fail = 117,


    // Monkey
    game_monkey_bomb = 200,
    game_monkey_happy = 201,
    game_monkey_idle = 202,
    game_monkey_throw_bomb = 203,
    game_no_match = 204,
    game_select_booster = 205,
    game_swap = 206,
    game_touch_stone = 207,
    game_unlock = 208,


    // In-game boosters
    game_use_bomb = 300,
    game_use_dynamite = 301,
    game_use_hand = 302,
    game_use_hypercube = 303,
    game_use_star_bomb = 304,

    // }} Game Sounds
    game_add_boosters = 305
}
