/// <summary>
/// Achievement identifiers whose integer values follow declaration order, from ach_playwithfriend
/// at 0 to ach_allNotes_Temperance at 104, as the trailing index comments record
/// (ach_vasagatan_Bomb is 53, ach_varunaBossKill is 91). Several families come in tiers, with one
/// member per threshold, such as ach_sharkKiller_1, _10 and _50, or ach_survivor_day through _year.
/// The final member, LAST, sits after every real achievement, so its value, 105, equals their
/// count. Adding an achievement anywhere except directly before LAST shifts every later value and
/// leaves the index comments wrong.
/// </summary>
public enum AchievementType
{

	ach_playwithfriend,
	ach_sailor,
	ach_hoarder,
	ach_farmer,
	ach_researcher,
	ach_cemetary,
	ach_radiotower,
	ach_build_reorganizer,
	ach_build_cookingstandOne,
	ach_build_purifierOne,
	ach_build_foundation_10,
	ach_build_foundation_100,
	ach_build_foundation_1000,
	ach_sharkKiller_1,
	ach_sharkKiller_10,
	ach_sharkKiller_50,
	ach_gatherer_100,
	ach_gatherer_500,
	ach_gatherer_5000,
	ach_birdKiller_1,
	ach_birdKiller_10,
	ach_birdKiller_50,
	ach_build_painter_50,
	ach_build_painter_200,
	ach_build_painter_1000,
	ach_survivor_day,
	ach_survivor_week,
	ach_survivor_month,
	ach_survivor_year,
	ach_diveDeep,
	ach_pufferKiller_1,
	ach_pufferKiller_10,
	ach_pufferKiller_50,
	ach_stoneBirdKiller_1,
	ach_stoneBirdKiller_10,
	ach_stoneBirdKiller_50,
	ach_cookedRecipe,
	ach_reach_pilotIsland,
	ach_reach_bigIsland,
	ach_boarKiller_1,
	ach_boarKiller_10,
	ach_boarKiller_50,
	ach_captureAnimal_1,
	ach_captureAnimal_10,
	ach_captureAnimal_50,
	ach_captureRareAnimal,
	ach_reach_captainIsland,
	ach_mamaBearKill,
	ach_balboaBicycle,
	ach_fixErrol,
	ach_brunosToolboard,
	ach_tinyLittleMurderer,
	ach_balboaMadeYouLook,
	ach_vasagatan_Bomb, // 53
	ach_allNotes_RadioTower, //54
	ach_allNotes_Vasagatan, // 55
	ach_allNotes_Balboa, // 56
	ach_ratKiller_1, // 57
	ach_ratKiller_10, // 58
	ach_ratKiller_50, // 59
	ach_bearKiller_1, // 60
	ach_bearKiller_10, // 61
	ach_bearKiller_50, // 62
	ach_allRBPaintings,
	ach_allNotes_Caravan, // 64
	ach_allNotes_Tangaroa,
	ach_zip_OneGo,
	ach_zip_100m,
	ach_zip_500m,
	ach_zip_1500m,
	ach_excevator_1,
	ach_excevator_20,
	ach_excevator_50,
	ach_tiki_completed,
	ach_pipes_30,
	ach_beekeeper_10,
	ach_beeCaptures_1,
	ach_beeCaptures_10,
	ach_beeCaptures_25,
	ach_secret_tangaroa_claw,
	ach_instrument_notes_1,
	ach_token_tangaroa_10,
	ach_token_tangaroa_20,
	ach_token_tangaroa_30,
	ach_botKiller_1,
	ach_botKiller_10,
	ach_botKiller_20,
	ach_tangaroa_cockpitLaunch,
	ach_fireworks_50,
	ach_hidden_tangaroa_room, // 89
	ach_allMysteryLootUnlocked, //90
	ach_varunaBossKill, //91
	ach_anglerFishKiller_1, //92
	ach_anglerFishKiller_10, //93
	ach_anglerFishKiller_50, //94
	ach_finalCutscene, //95
	ach_allCharactersUnlocked, //96
	ach_firstPurchaseAtTrader, //97
	ach_tier2Trader, //98
	ach_tier3Trader, //99
	ach_allFoodBuffs, // 100
	ach_snowmobileIsNotABoat, // 101
	ach_grabbersNest, // 102
	ach_allNotes_Varuna, // 103
	ach_allNotes_Temperance, // 104
	LAST // 105 (This must be last in the list)
}
