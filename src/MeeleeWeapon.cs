// A close-combat weapon (also the bare hands): its hits come through GTAThirdPersonCharacter.MakeUdar.
public class MeeleeWeapon : Weapon
{
}
