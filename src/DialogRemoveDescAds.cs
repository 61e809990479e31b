/// <summary>
/// Explains the remove-ads offer; it only has its close button.
/// </summary>
public class DialogRemoveDescAds : BaseGameDialog
{
}
