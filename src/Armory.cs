/*
 * Lets the editor give the player a weapon with 10000 bullets through a context menu; in play the
 * object destroys itself.
 */
using UnityEngine;

public class Armory : MonoBehaviour
{

	[SerializeField] private Weapon.WeaponID _weaponID;

	[ContextMenu ("AddWeapon")]
	void AddWeapon ()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if(player)
		{
			Inventory inv = player.GetComponent<Inventory>();
			inv.AddWeapon (_weaponID);
			inv.AddBullets (_weaponID, 10000);
		}
	}

	void Start ()
	{
		Destroy (gameObject);
	}
}
