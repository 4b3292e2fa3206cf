using UnityEngine;

// Stores all badges
[System.Serializable]
public class BadgesSO : ScriptableObject
{
	public Sprite[] Sprites = new Sprite[5];
}
