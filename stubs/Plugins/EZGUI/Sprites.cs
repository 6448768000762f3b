// Stand-in of EZ GUI's sprites and texts (SpriteRoot, SpriteBase, PackedSprite, SimpleSprite,
// SpriteText): plain state of colour, hiding, texture, UVs and size, and the text that the host's
// "show" prints.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	public Color color = Color.white;
	[SerializeField] private bool m_Hidden;

	public Color Color
	{
		get { return color; }
		set { color = value; }
	}

	public void SetColor(Color NewColor)
	{
		color = NewColor;
	}

	public virtual void Hide(bool DoHide)
	{
		m_Hidden = DoHide;
	}

	public bool IsHidden()
	{
		return m_Hidden;
	}
}

public class SpriteBase : SpriteRoot
{
}

public class PackedSprite : SpriteBase
{
}

public class SimpleSprite : SpriteBase
{
	public Texture2D m_Texture;
	public Rect m_UVs;
	public float width;
	public float height;

	public void SetTexture(Texture2D Texture)
	{
		m_Texture = Texture;
	}

	public void SetUVs(Rect UVs)
	{
		m_UVs = UVs;
	}

	public void SetSize(float Width, float Height)
	{
		width = Width;
		height = Height;
	}
}

public class SpriteText : MonoBehaviour
{
	public string text = string.Empty;
	public Color color = Color.white;
	public bool persistent;
	[SerializeField] private bool m_Hidden;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public Color Color
	{
		get { return color; }
		set { color = value; }
	}

	public bool Persistent
	{
		get { return persistent; }
		set { persistent = value; }
	}

	public void SetColor(Color NewColor)
	{
		color = NewColor;
	}

	public void Hide(bool DoHide)
	{
		m_Hidden = DoHide;
	}

	public bool IsHidden()
	{
		return m_Hidden;
	}

	// Clipping is not drawn here, so there is nothing to undo.
	public void Unclip()
	{
	}
}
