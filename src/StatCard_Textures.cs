/*
 * A serializable card that only holds asset references: a container object plus numbered lists of
 * textures, materials, objects, sprites, colors and nested stat cards. It has no logic of its own,
 * so whatever code reads it decides what each numbered list means.
 */
using System.Collections.Generic;
using UnityEngine;

#region Setup

[System.Serializable]
public class StatCard_Textures : StatCard_Base
{
    public GameObject ContainerGameobject;
    [Space(20)]
    public List<Texture2D> Textures1 = new List<Texture2D>();

    public List<Texture2D> Textures2 = new List<Texture2D>();

    public List<Texture2D> Textures3 = new List<Texture2D>();

    public List<Texture2D> Textures4 = new List<Texture2D>();

    [Space(20)]
    public List<Material> Materials = new List<Material>();

    public List<Material> Materials2 = new List<Material>();

    public List<Material> Materials3 = new List<Material>();

    public List<Material> Materials4 = new List<Material>();

    [Space(20)]
    public List<GameObject> Objects1 = new List<GameObject>();

    public List<GameObject> Objects2 = new List<GameObject>();

    [Space(20)]
    public List<Sprite> Sprites1 = new List<Sprite>();

    [Space(20)]
    public List<Color> Colors1 = new List<Color>();

    [Space(20)]
    public List<StatCard_Base> StatCards = new List<StatCard_Base>();
}
#endregion
