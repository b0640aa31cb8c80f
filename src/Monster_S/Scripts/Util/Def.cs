// Shared definitions of the gacha commercial: card rarities as the master data numbers them.
public class Def
{
	public enum RARITY_NUMBER
	{
		N = 10,
		NPLUS = 20,
		R = 30,
		RPLUS = 40,
		SR = 50,
		SRPLUS = 60,
		UR = 70,
		URPLUS = 80,
		LG = 90,
		LGPLUS = 100,
	}
}
