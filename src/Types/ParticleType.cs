/*
 * Particle effect kinds; numbered variants take consecutive values, for example Food1 to Food4 at
 * 13 to 16.
 */
namespace Types
{
	public enum ParticleType
	{
		Cash,
		Health,
		Happiness,
		Education,
		Confetti,
		Fries1,
		Fries2,
		Fries3,
		Icecube1,
		Icecube2,
		Hex1,
		Hex2,
		Hex3,
		Food1,
		Food2,
		Food3,
		Food4,
		Lottery1,
		Lottery2,
		Lottery3,
		Lottery4,
		Socks1,
		Socks2,
		Socks3
	}
}
