using UnityEngine;

/// <summary>
/// Drop-down list drawn in OnGUI: a button that opens the entries below it; clicking an entry
/// selects it and closes the list.
/// </summary>
public class ComboBox
{
	private bool m_IsOpen;
	private int m_SelectedItemIndex;

	public int GetSelectedItemIndex()
	{
		return m_SelectedItemIndex;
	}

	/// <summary>
	/// Draws the box at rect with buttonText on it and, while open, the entries below it in
	/// listStyle. Returns the selected index.
	/// </summary>
	public int List(Rect rect, string buttonText, GUIContent[] listContent, GUIStyle listStyle)
	{
		if (GUI.Button(rect, buttonText))
		{
			m_IsOpen = !m_IsOpen;
		}

		if (m_IsOpen)
		{
			for (int i = 0; i < listContent.Length; i++)
			{
				Rect itemRect = new Rect(rect.x, rect.y + rect.height * (i + 1), rect.width, rect.height);
				if (GUI.Button(itemRect, listContent[i].text, listStyle))
				{
					m_SelectedItemIndex = i;
					m_IsOpen = false;
				}
			}
		}

		return m_SelectedItemIndex;
	}
}
