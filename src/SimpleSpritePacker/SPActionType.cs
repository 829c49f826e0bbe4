/*
 * Serializable action kinds for the sprite packer: adding or removing a sprite.
 */
namespace SimpleSpritePacker {
	[System.Serializable]
	public enum SPActionType {
		Sprite_Add,
		Sprite_Remove
	}
}
