/// <summary>
/// Where MyImageLoader puts the loaded image: a SpriteRenderer or a UI Image.
/// </summary>
public enum LoaderType
{
	SPRITE,
	IMAGE
}
