/// <summary>
/// Abstract base for menu views, each supplying its own per-frame Update.
/// </summary>
public abstract class MenuView {
	public abstract void Update ();
}
