// Stand-in for the EZ GUI kit (buttons, texts, sprites, scroll lists, input delegates).
using System.Collections.Generic;
using UnityEngine;

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public struct POINTER_INFO
{
	public enum INPUT_EVENT { TAP = 3 }

	public INPUT_EVENT evt;
	public object targetObj;
}

public static class UIButtonColor
{
	public enum State { Normal, Hover }
}

public class UIButton : MonoBehaviour
{
	public string text = "";
	public UIButtonColor.State controlState;
	internal EZInputDelegate inputDelegate;

	public string Text { get { return text; } set { text = value; } }

	public void SetInputDelegate(EZInputDelegate del)
	{
		inputDelegate = del;
	}

	/// <summary>
	/// Only records the state and nothing is redrawn, unlike EZ GUI, where the button takes on that
	/// state's look.
	/// </summary>
	public void SetControlState(UIButtonColor.State s)
	{
		controlState = s;
	}
}

public class SpriteText : MonoBehaviour
{
	public string text = "";

	public string Text { get { return text; } set { text = value; } }
}

public class PackedSprite : MonoBehaviour
{
}

public interface IUIListObject
{
	int Index { get; set; }
	GameObject gameObject { get; }
}

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	public int Index { get; set; }
}

public class UIScrollList : MonoBehaviour
{
	public int visibleCount = 4;
	private List<IUIListObject> items = new List<IUIListObject>();
	private float scrollPos;

	public float ScrollPosition { get { return scrollPos; } set { scrollPos = Mathf.Clamp01(value); } }

	public void AddItem(GameObject itemGO)
	{
		UIListItemContainer item = itemGO.GetComponent<UIListItemContainer>();
		if (item == null)
			item = itemGO.AddComponent<UIListItemContainer>();
		InsertItem(item, items.Count);
	}

	/// <summary>
	/// doEasing is ignored and items are not laid out, unlike EZ GUI, which positions the list's
	/// items and can ease them in.
	/// </summary>
	public void InsertItem(IUIListObject item, int position, bool doEasing = false)
	{
		items.Insert(position, item);
		item.gameObject.transform.parent = transform;
		item.gameObject.SetActive(true);
		Renumber();
	}

	// A removed item that is kept leaves the list and is deactivated.
	public void RemoveItem(IUIListObject item, bool destroy)
	{
		items.Remove(item);
		Renumber();
		if (destroy)
			Destroy(item.gameObject);
		else
		{
			item.gameObject.transform.parent = null;
			item.gameObject.SetActive(false);
		}
	}

	public void ClearList(bool destroy)
	{
		while (items.Count > 0)
			RemoveItem(items[items.Count - 1], destroy);
	}

	public bool IsTopVisible()
	{
		return items.Count <= visibleCount || scrollPos <= 0;
	}

	public bool IsBottomVisible()
	{
		return items.Count <= visibleCount || scrollPos >= 1;
	}

	private void Renumber()
	{
		for (int i = 0; i < items.Count; i++)
			items[i].Index = i;
	}
}

public class UIManager : MonoBehaviour
{
	private static UIManager inst;
	public bool blockInput;

	public static UIManager instance
	{
		get
		{
			if (inst == null)
			{
				GameObject go = new GameObject("UIManager");
				DontDestroyOnLoad(go);
				inst = go.AddComponent<UIManager>();
			}
			return inst;
		}
	}
}
