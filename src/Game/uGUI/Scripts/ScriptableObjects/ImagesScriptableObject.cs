/*
 * Editor-created asset that holds a list of textures, listed under the Testing menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/Testing/Images", order = 1)]
public class ImagesScriptableObject : ScriptableObject
{
     public List<Texture> images;
}
