using UnityEngine.EventSystems;

/// <summary>
/// The game's event system: registers itself as ESV2 while enabled, for the gamepad navigation.
/// </summary>
public class EventSystemV2 : EventSystem
{
	public static EventSystemV2 ESV2;

	protected override void OnEnable()
	{
		base.OnEnable();
		ESV2 = this;
		current = this;
	}

	protected override void OnDisable()
	{
		if (ESV2 == this)
		{
			ESV2 = null;
		}
		base.OnDisable();
	}
}
