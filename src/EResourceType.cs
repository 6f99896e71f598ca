/// <summary>
/// Names four kinds of resource, from textures to sounds.
/// </summary>
public enum EResourceType
{
    texture,
    material,
    atlas,
    sound
}
