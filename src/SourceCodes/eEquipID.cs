/// <summary>
/// Named integer codes with sparse values, from itWeapon 4 to itPifeng 62.
/// </summary>
public enum eEquipID
{
	itWeapon = 4,
	itSilk = 6,
	itHead = 8,
	itRing = 10,
	itLeft = 11,
	itGlove = 12,
	itCuff = 13,
	itNeck = 14,
	itDecoration = 16,
	itBelt = 18,
	itShoe = 20,
	itShoulder = 22,
	itHP = 24,
	itPifeng = 62,
}
