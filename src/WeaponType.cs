/// <summary>
/// Values are not contiguous: Rocket0 to Rocket9 are 0 to 9, Rocket10 to 12 are 101 to 103, and
/// None is 9999, so a casted int may match no member.
/// </summary>
public enum WeaponType {
  Rocket0,
  Rocket1,
  Rocket2,
  Rocket3,
  Rocket4,
  Rocket5,
  Rocket6,
  Rocket7,
  Rocket8,
  Rocket9,
  Rocket10 = 101,
  Rocket11 = 102,
  Rocket12 = 103,
  AidBox0 = 10,
  AidBox1,
  AidBox2,
  Bomb0 = 13,
  Bomb1,
  Bomb2,
  NukeBomb0 = 16,
  EMP,
  Tornado,
  Minigun,
  Terminator,
  Radar,
  Shield,
  BossMain1 = 23,
  BossSecondary1 = 24,
  BossMain2 = 25,
  BossSecondary2 = 26,
  None = 9999
}
