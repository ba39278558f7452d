/*
 * Banner kinds for regions, dungeons, bosses and an unlocked airstrike; values run from 0 in
 * declared order.
 */
namespace Sellaren.Dragon
{
	public enum BannerType
	{
		HavenHolmeExterior,
		HavenHolmeCampground,
		HavenHolmeDungeon,
		HavenHolmeBoss,
		BossHotBurple,
		ValkasExterior,
		ValkasDungeon,
		ValkasBoss,
		BossStormCutter,
		BloodBriarExterior,
		BloodBriarDungeon,
		BloodBriarBoss,
		BossCrimsonGoreGutter,
		BossEir,
		UnlockedAirStrike
	}
}
