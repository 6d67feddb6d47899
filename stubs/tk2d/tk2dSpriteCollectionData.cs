// Stand-in for 2D Toolkit's sprite collection: a component holding named sprite definitions and their materials and textures.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
    public string name = "";
    public Vector3[] boundsData = { Vector3.zero, Vector3.zero };
    public Vector3[] untrimmedBoundsData = { Vector3.zero, Vector3.zero };
    public Vector2 texelSize = Vector2.one;
    public Material material;
    public int materialId;

    public bool Valid => !string.IsNullOrEmpty(name);
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public string spriteCollectionName = "";
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
    public Material[] materials = new Material[0];
    public Texture[] textures = new Texture[0];

    /// <summary>
    /// inst always returns this collection here; in 2D Toolkit, it can resolve to a
    /// platform-specific collection.
    /// </summary>
    public tk2dSpriteCollectionData inst => this;

    public int GetSpriteIdByName(string name) => GetSpriteIdByName(name, 0);

    public int GetSpriteIdByName(string name, int defaultValue)
    {
        for (int i = 0; i < spriteDefinitions.Length; i++)
            if (spriteDefinitions[i] != null && spriteDefinitions[i].Valid && spriteDefinitions[i].name == name) return i;
        return defaultValue;
    }

    public bool IsValidSpriteId(int id) => id >= 0 && id < spriteDefinitions.Length && spriteDefinitions[id] != null && spriteDefinitions[id].Valid;

    public bool IsValidSpriteName(string name) => GetSpriteIdByName(name, -1) >= 0;

    public tk2dSpriteDefinition GetSpriteDefinition(string name)
    {
        int id = GetSpriteIdByName(name, -1);
        return id < 0 ? null : spriteDefinitions[id];
    }

    public void UnloadTextures()
    {
        Array.Clear(textures, 0, textures.Length);
    }
}
