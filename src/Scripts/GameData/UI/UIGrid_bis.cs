using UnityEngine;

// The main screen's list: panels made from prefabs are stacked downwards, one cell each (a space is half a cell)
public class UIGrid_bis : MonoBehaviour
{
	public float cellHeight = 120f;

	float mNextY;

	public GameObject AddObject(GameObject prefab, Vector2 bias)
	{
		GameObject obj = Instantiate(prefab) as GameObject;
		obj.transform.parent = transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = new Vector3(bias.x, -mNextY + bias.y, 0f);
		obj.SetActive(true);
		mNextY += cellHeight;
		return obj;
	}

	public void AddSpace()
	{
		mNextY += cellHeight * 0.5f;
	}

	// lays the active children out again from the top, in order
	public void Resize()
	{
		mNextY = 0f;
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeSelf == false)
			{
				continue;
			}
			Vector3 pos = child.localPosition;
			pos.y = -mNextY;
			child.localPosition = pos;
			mNextY += cellHeight;
		}
	}
}
