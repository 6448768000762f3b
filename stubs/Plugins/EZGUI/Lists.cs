// Stand-in of EZ GUI's scroll list (UIScrollList, IUIListObject, UIListItemContainer): items are
// instances of a prefab that carries a list object, kept in order under the list, itemSpacing
// apart downwards; TapItem is how the host's "select" command picks one, which invokes the list's
// select method as a tap does.
using System.Collections.Generic;
using UnityEngine;

public interface IUIListObject
{
	GameObject gameObject { get; }
	int Index { get; set; }
}

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	private int m_Index;

	public int Index
	{
		get { return m_Index; }
		set { m_Index = value; }
	}
}

public class UIScrollList : MonoBehaviour
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvokeOnSelect = string.Empty;
	public float itemSpacing;

	private List<IUIListObject> m_Items = new List<IUIListObject>();
	private IUIListObject m_SelectedItem;
	private IUIListObject m_SnappedItem;
	private float m_ScrollPosition;

	public int Count
	{
		get { return m_Items.Count; }
	}

	public IUIListObject SelectedItem
	{
		get { return m_SelectedItem; }
	}

	public IUIListObject SnappedItem
	{
		get { return m_SnappedItem; }
	}

	public IUIListObject CreateItem(GameObject Prefab)
	{
		return CreateItem(Prefab, m_Items.Count);
	}

	public IUIListObject CreateItem(GameObject Prefab, int Index)
	{
		GameObject NewGameObject = (GameObject)Instantiate(Prefab);
		NewGameObject.transform.parent = transform;
		IUIListObject NewItem = NewGameObject.GetComponent<IUIListObject>();
		if (null == NewItem)
		{
			Debug.LogError("The list item prefab " + Prefab.name + " has no list object!");
			Destroy(NewGameObject);
			return null;
		}
		m_Items.Insert(Mathf.Clamp(Index, 0, m_Items.Count), NewItem);
		UpdateIndices();
		return NewItem;
	}

	public IUIListObject GetItem(int Index)
	{
		return (Index >= 0 && Index < m_Items.Count) ? m_Items[Index] : null;
	}

	public void RemoveItem(int Index, bool Destroy)
	{
		IUIListObject Item = GetItem(Index);
		if (null != Item)
		{
			m_Items.RemoveAt(Index);
			if (Destroy)
			{
				Object.Destroy(Item.gameObject);
			}
			UpdateIndices();
		}
	}

	public void ClearList(bool Destroy)
	{
		while (m_Items.Count > 0)
		{
			RemoveItem(m_Items.Count - 1, Destroy);
		}
		m_SelectedItem = null;
		m_SnappedItem = null;
	}

	public void SetSelectedItem(int Index)
	{
		m_SelectedItem = GetItem(Index);
	}

	public void TapItem(int Index)
	{
		SetSelectedItem(Index);
		if (null != m_SelectedItem && null != scriptWithMethodToInvoke && !string.IsNullOrEmpty(methodToInvokeOnSelect))
		{
			scriptWithMethodToInvoke.Invoke(methodToInvokeOnSelect, 0.0f);
		}
	}

	public void ScrollListTo(float Position)
	{
		// Only the clamped position is recorded and nothing moves, unlike EZ GUI, whose list
		// scrolls its items to that position.
		m_ScrollPosition = Mathf.Clamp(Position, 0.0f, 1.0f);
	}

	public void ScrollToItem(int Index, float ScrollTime)
	{
		m_SnappedItem = GetItem(Index);
		if (m_Items.Count > 1)
		{
			// ScrollTime is ignored and the position is set at once, where EZ GUI scrolls over
			// that time.
			ScrollListTo((float)Index / (float)(m_Items.Count - 1));
		}
	}

	private void UpdateIndices()
	{
		for (int Index = 0; Index < m_Items.Count; ++Index)
		{
			m_Items[Index].Index = Index;
			m_Items[Index].gameObject.transform.localPosition = new Vector3(0.0f, -Index * itemSpacing, 0.0f);
		}
	}
}
