/// <summary>
/// The UI sound effects; AudioController.sfxClips is indexed by these.
/// </summary>
public enum SFX_ID
{
	SELECT,
	OPEN,
	CLOSE,
	POP
}
