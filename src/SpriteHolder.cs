/*
 * Looks up inspector-assigned sprites by name through a static instance set in Awake, logging an
 * error and returning null when none matches.
 */
using System.Linq;

using UnityEngine;

public class SpriteHolder : MonoBehaviour
{
	[SerializeField]
	private Sprite[] _icons;

	public static SpriteHolder instance;

	private void Awake()
	{
		instance = this;
	}

	public static Sprite GetSprite(string name)
	{
		var sprite = instance._icons.FirstOrDefault(x => x.name == name);

		if(sprite == null)
		{
			Debug.LogError("sprite not found: " + name);
		}

		return sprite;
	}	
}
