// Host/test side of the EZ GUI stand-in: a finger tapping a button (not part of the kit's API).
public static class EZGUIDriver
{
	public static void Tap(UIButton b)
	{
		if (!b.gameObject.activeInHierarchy || b.inputDelegate == null)
			return;
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		ptr.targetObj = b;
		b.inputDelegate(ref ptr);
	}
}
