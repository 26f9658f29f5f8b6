/*
 * Asset holding the sprite set for one avatar skin.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AvatarSkin", menuName = "System/AvatarSkin", order = 1)]
public class AvatarSkinConfig : ScriptableObject
{
    public Sprite[] Sprites;

}
