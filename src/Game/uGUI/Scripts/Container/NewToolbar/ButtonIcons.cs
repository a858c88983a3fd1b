/*
 * Editor-created asset that holds the sprites used as toolbar button icons.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/Container/Toolbar/ButtonIcons", order = 1)]
public class ButtonIcons : ScriptableObject
{
    public List<Sprite> icons;
}
