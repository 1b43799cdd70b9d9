/*
 * Shows one ammo entry: an icon sprite looked up by the weapon type string, the name with a
 * trailing colon, and the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAmmoElement : MonoBehaviour
{
	[SerializeField]
	private Image _icon;

	[SerializeField]
	private Text _name;

	[SerializeField]
	private Text _amount;

	public Button spikeButton;

	public void Refresh(string wt, string nameParam, int amount)
	{
		_icon.sprite = SpriteHolder.GetSprite(wt);
		_name.text = nameParam + ":";
		_amount.text = amount.ToString();
	}
}
