// Stand-in for 2D Toolkit's tk2dSprite: shows one sprite of a collection (by id or name) with a colour and scale on its mesh renderer.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
    private tk2dSpriteCollectionData collection;
    private int _spriteId;
    private Color _color = Color.white;
    private Vector3 _scale = Vector3.one;

    public Mesh mesh;

    public tk2dSpriteCollectionData Collection
    {
        get => collection;
        set { collection = value; Build(); }
    }

    public int spriteId
    {
        get => _spriteId;
        set { _spriteId = value; Build(); }
    }

    /// <summary>
    /// Setting color, like setting scale below, only stores the value, and Build only swaps the
    /// renderer's material, so no mesh vertices or colours are written; in 2D Toolkit, these
    /// setters update the sprite's mesh.
    /// </summary>
    public Color color
    {
        get => _color;
        set => _color = value;
    }

    public Vector3 scale
    {
        get => _scale;
        set => _scale = value;
    }

    public tk2dSpriteDefinition CurrentSprite => collection != null && collection.IsValidSpriteId(_spriteId) ? collection.spriteDefinitions[_spriteId] : null;

    public int GetSpriteIdByName(string name) => collection == null ? 0 : collection.GetSpriteIdByName(name);

    public bool SetSprite(string spriteName) => SetSprite(collection, spriteName);

    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        int id = newCollection == null ? -1 : newCollection.GetSpriteIdByName(spriteName, -1);
        if (id < 0)
        {
            if (newCollection != null && newCollection.spriteDefinitions.Length > 0) Debug.LogError("SetSprite - Sprite not found in collection: " + spriteName);
            return false;
        }
        SetSprite(newCollection, id);
        return true;
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        collection = newCollection;
        _spriteId = newSpriteId;
        Build();
    }

    public Bounds GetBounds()
    {
        tk2dSpriteDefinition def = CurrentSprite;
        if (def == null) return new Bounds(Vector3.zero, Vector3.zero);
        Vector3 c = def.boundsData[0], size = def.boundsData[1];
        return new Bounds(new Vector3(c.x * _scale.x, c.y * _scale.y, c.z * _scale.z), new Vector3(size.x * _scale.x, size.y * _scale.y, size.z * _scale.z));
    }

    private void Awake() => EnsureParts();

    public void Build()
    {
        EnsureParts();
        tk2dSpriteDefinition def = CurrentSprite;
        if (def != null && def.material != null) GetComponent<Renderer>().sharedMaterial = def.material;
    }

    private void EnsureParts()
    {
        if (GetComponent<MeshFilter>() == null) gameObject.AddComponent<MeshFilter>();
        if (GetComponent<Renderer>() == null) gameObject.AddComponent<MeshRenderer>();
    }

    public void ForceBuild() => Build();
}
